/*
 * Ties an ability definition to the item it comes from and to the character that owns it. The
 * first constructor infers the source type from the item, separating runes and other equipment
 * from characters. The second constructor takes the type explicitly and, when no owner is given,
 * finds the character that holds the ability. Abilities expands one entry into a copy per CMS
 * ability record sharing the same id, and equiped asks the owner whether the ability is equipped
 * from this source.
 */
using System.Collections.Generic;
using System.Linq;

public class PlayerAbilityClusterRO
{
    public PlayerAbilityClusterRO.SourceType sourceType;
    public PlayerItemRO source;
    public AbilityVO ability;
    private List<PlayerAbilityClusterRO> abilities;
    public PlayerCharacterRO abilityOwner;
    public PlayerCharacterRO abilityUser;

    public PlayerAbilityClusterRO(PlayerItemRO source, AbilityVO abilityInfo)
    {
        this.source = source;
        this.ability = abilityInfo;

        // Any item that is not equipment counts as a character source. This constructor leaves
        // abilityOwner null.
        PlayerEquipmentRO equipment = source as PlayerEquipmentRO;
        if (equipment != null)
        {
            if (equipment.equipmentInfo.item_type == EquipmentInfoVO.ItemType.Rune)
            {
                sourceType = PlayerAbilityClusterRO.SourceType.Rune;
            }
            else
            {
                sourceType = PlayerAbilityClusterRO.SourceType.Equipment;
            }
        }
        else
        {
            sourceType = PlayerAbilityClusterRO.SourceType.Character;
        }
    }

    public PlayerAbilityClusterRO(AbilityVO ability, PlayerAbilityClusterRO.SourceType sourceType, PlayerItemRO source, PlayerCharacterRO abilityOwner = null)
    {
        this.ability = ability;
        this.sourceType = sourceType;
        this.source = source;
        this.abilityOwner = abilityOwner;
        if (abilityOwner == null)
        {
            // The owner stays null when no matching character is found.
            this.abilityOwner = GetAbilityUser(ability, sourceType, source);
        }
    }

    public List<PlayerAbilityClusterRO> Abilities
    {
        get
        {
            if (abilities == null)
            {
                abilities = new List<PlayerAbilityClusterRO>();
                // Several CMS records can share one id, and each one becomes its own entry.
                List<AbilityVO> abilitiesFromCMS = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.abilities.FindAll(a => a.id == ability.id);
                foreach (AbilityVO abilityInfo in abilitiesFromCMS)
                {
                    // Each shallow copy shares source and owner with this instance. Because the
                    // list was assigned above, each copy also shares this instance's abilities
                    // list.
                    PlayerAbilityClusterRO a = this.MemberwiseClone() as PlayerAbilityClusterRO;
                    a.ability = abilityInfo;
                    abilities.Add(a);
                }
            }
            return abilities;
        }
    }

    public bool equiped
    {
        get
        {
            // Requires abilityOwner to be set.
            return abilityOwner.IsAbilityEquiped(ability, source);
        }
    }

    private PlayerCharacterRO GetAbilityUser(AbilityVO ability, PlayerAbilityClusterRO.SourceType sourceType, PlayerItemRO source)
    {
        if (sourceType == PlayerAbilityClusterRO.SourceType.Character)
        {
            PlayerCharacterRO character = source as PlayerCharacterRO;
            // A character source owns the ability only if it appears among that character's native
            // abilities, compared by reference.
            if (character != null && character.GetCharacterNativeAbilities().Any(a => a.ability == ability))
            {
                return character;
            }
        }
        else
        {
            PlayerEquipmentRO equipment = source as PlayerEquipmentRO;
            // Equipment and rune sources resolve to the character carrying the item, which must
            // also have this ability equipped from that item.
            PlayerCharacterRO character = CSharpSingleton<InventoryService>.Instance.GetPlayerCharacterByEquipment(equipment);
            if (character != null && character.IsAbilityEquiped(ability, source))
            {
                return character;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates one entry per ability, all with the same source, type and owner. A null owner
    /// triggers a separate owner lookup for each entry.
    /// </summary>
    public static List<PlayerAbilityClusterRO> GetPlayerAbilities(List<AbilityVO> abilities, PlayerAbilityClusterRO.SourceType sourceType, PlayerItemRO source, PlayerCharacterRO abilityOwner)
    {
        List<PlayerAbilityClusterRO> playerAbilities = new List<PlayerAbilityClusterRO>();

        foreach (AbilityVO ability in abilities)
        {
            playerAbilities.Add(new PlayerAbilityClusterRO(ability, sourceType, source, abilityOwner));
        }
        return playerAbilities;
    }

    public enum SourceType
    {
        Equipment,
        Character,
        Rune
    }
}
