/*
 * Describes a character type loaded from CMS data, extending the shared item definition with
 * class, element and baseline stats. Related records are resolved from the CMS singleton: the
 * localized name, the element ability and the sprites are looked up on first access and cached in
 * fields, while the next evolution is searched again on every access.
 */
using System;
using UnityEngine;

public class CharacterInfoVO : ItemInfoVO
{
  public ElementalTypes elemental;

  public CharacterInfoVO.CharacterClass character_class;

  public CharacterInfoVO.SlashAnimation slash_animation;

  public string element_ability;

  public int target_weight;

  public int baseline_hitpoints;

  public int baseline_attack;

  public int baseline_defense;

  public const string ClassSpritePrefab = "CharacterClass";

  private ElementAbilityVO elementAbility;

  private UnityEngine.Sprite classSprite;

  public override ItemInfoVO NextEvolution
  {
    get
    {
      // Searches the CMS character list on each call, matching ids against next_evolution, and
      // returns null when no entry matches.
      return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find((CharacterInfoVO q) => q.id == this.next_evolution);
    }
  }

  protected override string GetName()
  {
    string name = base.GetName();
    // When the char_name table has no entry for this id, the base name is kept, which is the id
    // itself.
    WordVO wordVO = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.char_name.Find((WordVO w) => w.id == this.id);
    if (wordVO != null)
    {
      name = wordVO.GetWord(ClientSetting.Instance.GetGameLocale());
    }
    return name;
  }

  public ElementAbilityVO ElementAbility
  {
    get
    {
      if (this.elementAbility == null)
      {
        // With no ability id set, null is returned without a lookup. A Find that matches nothing
        // also leaves the field null, so the lookup is retried on the next access.
        if (string.IsNullOrEmpty(this.element_ability))
        {
          return this.elementAbility;
        }
        this.elementAbility = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.element_abilities.Find((ElementAbilityVO x) => x.id == this.element_ability);
      }
      return this.elementAbility;
    }
  }

  public override UnityEngine.Sprite Sprite
  {
    get
    {
      if (this.sprite == null)
      {
        this.sprite = SpriteManager.Instance.GetImage(this.src);
      }
      return this.sprite;
    }
  }

  public string GetClassName(bool isPlural = false)
  {
    // Uses the enum member name, so Mage gives "Mage", or "Mages" when isPlural is true.
    string text = Enum.GetName(this.character_class.GetType(), this.character_class);
    if (isPlural)
    {
      text += "s";
    }
    return text;
  }

  public UnityEngine.Sprite ClassSprite
  {
    get
    {
      // Builds names such as "CharacterClassTank". The name is rebuilt on each call but only used
      // while no sprite is cached, so a later change to character_class keeps the first sprite.
      string imageName = CharacterInfoVO.ClassSpritePrefab + this.GetClassName(false);
      if (this.classSprite == null)
      {
        this.classSprite = SpriteManager.Instance.GetImage(imageName);
      }
      return this.classSprite;
    }
  }

  public enum CharacterClass
  {
    None,
    Tank,
    Warrior,
    Mage,
    Support
  }

  public enum SlashAnimation
  {
    None,
    Impact,
    LeftToRight,
    RightToLeft,
    Front
  }
}
