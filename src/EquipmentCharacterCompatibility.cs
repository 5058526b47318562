/*
 * Describes either a character (level, class, family) or an equipment's requirements in the same
 * shape and checks one against the other. CanWear passes when the character's level is at least
 * the required level and, for family and class, when the requirement list is empty or holds the
 * character's first entry. CanCharacterWear builds the character side from a PlayerCharacterRO and
 * uses this instance as the requirements.
 */
using System.Collections.Generic;

public class EquipmentCharacterCompatibility
{
    public int characterLevel;
    public List<CharacterInfoVO.CharacterClass> characterClass = new List<CharacterInfoVO.CharacterClass>();
    public List<string> family = new List<string>();

    public EquipmentCharacterCompatibility()
    {
    }

    public EquipmentCharacterCompatibility(PlayerCharacterRO character)
    {
		characterLevel = character.Level;
		characterClass.Add(character.characterInfo.character_class);
        family.Add(character.characterInfo.family);
    }

    public EquipmentCharacterCompatibility(int characterLevel, CharacterInfoVO.CharacterClass characterClass, string family)
    {
        this.characterLevel = characterLevel;
        this.characterClass.Add(characterClass);
        this.family.Add(family);
    }

    public EquipmentCharacterCompatibility(int characterLevel, List<CharacterInfoVO.CharacterClass> characterClass, List<string> family)
    {
        this.characterLevel = characterLevel;
        // The given lists are stored by reference, so later changes the caller makes to them show
        // up here.
        this.characterClass = characterClass;
        this.family = family;
    }

    public bool CanCharacterWear(PlayerCharacterRO character)
    {
        var characterCompatibility = new EquipmentCharacterCompatibility(character);
        return EquipmentCharacterCompatibility.CanWear(characterCompatibility, this);
    }

    /**
	 * Returns true if the character can wear an equipment. Note that
	 * this method does not check for an entry if the character
	 * can wear the equipment multiple times.
	 */
    public static bool CanWear(EquipmentCharacterCompatibility character, EquipmentCharacterCompatibility requirements)
    {
        return IsPassLevelRequirements(character, requirements) && IsPassFamilyRequired(character, requirements) && IsPassClassRerquired(character, requirements);
    }

    private static bool IsPassLevelRequirements(EquipmentCharacterCompatibility character, EquipmentCharacterCompatibility requirements)
    {
        // Equal levels pass: level 12 against 12 gives 0, while level 10 against 12 gives -2 and
        // fails.
        return (character.characterLevel - requirements.characterLevel) >= 0;
    }

    private static bool IsPassFamilyRequired(EquipmentCharacterCompatibility character, EquipmentCharacterCompatibility requirements)
    {
        if (requirements.family.Count == 0)
        {//Требований нет
            return true;
        }

        // Any one listed family is enough, but only the character's first family is compared, so
        // the character side must hold at least one family when requirements list any.
        foreach (string family in requirements.family)
        {
            if (character.family[0] == family)
                return true;
        }
        return false;
    }

    private static bool IsPassClassRerquired(EquipmentCharacterCompatibility character, EquipmentCharacterCompatibility requirements)
    {
        if (requirements.characterClass.Count == 0)
        {//Требований нет
            return true;
        }
        // Same rule as families: the character's first class must equal one of the listed classes.
        foreach (CharacterInfoVO.CharacterClass characterClass in requirements.characterClass)
        {
            if (character.characterClass[0] == characterClass)
            {
                return true;
            }
        }
        return false;
    }
}
