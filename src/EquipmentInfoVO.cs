/*
 * Describes an equipment type loaded from CMS data, covering weapons, armor, runes and materials
 * with rarity, weight, brand and character requirements. Requirement strings arrive through
 * write-only setters that parse them into lists. CharacterRequirements later bundles those lists
 * with the minimum level into one cached compatibility object. The localized name and description,
 * the class-requirement sprite and the droppable event list are resolved once and cached, while
 * the next evolution is searched in the CMS equipment list on every access.
 */
using System;
using System.Collections.Generic;

public class EquipmentInfoVO : ItemInfoVO
{

  public string unequip_cost_currency_type;

  public int? unequip_cost_currency_amount;

  public int req_char_min_lv;

  public string droppable_in_events;

  public int equipable;

  public EquipmentInfoVO.ItemWeight item_weight;

  public EquipmentInfoVO.ItemType item_type;

  public EquipmentInfoVO.ItemRarity rarity;

  public EquipmentInfoVO.ItemBrand brand;

  /// <summary>
  /// Filled by the req_char_class setter. An empty list means no class entries were supplied.
  /// </summary>
  public List<CharacterInfoVO.CharacterClass> requirementsForCharacterClass = new List<CharacterInfoVO.CharacterClass>();

  /// <summary>
  /// Each req_char_family assignment appends to this list rather than replacing it.
  /// </summary>
  private List<string> requirementsForCharacterFamily = new List<string>();

  private EquipmentCharacterCompatibility characterRequirements;

  private string description;

  private UnityEngine.Sprite requireCharacterClassSprite;

  private List<string> droppableEvents;

  public int unequipCostCurrencyAmount
  {
    get
    {
      int? nullable = this.unequip_cost_currency_amount;
      // A missing amount reads as 0.
      return nullable.HasValue ? this.unequip_cost_currency_amount.Value : 0;
    }
  }

  public string req_char_class
  {
    set
    {
      if (value != null)
      {
        // The value is treated as comma-separated JSON values and wrapped into an array, so "1,3"
        // becomes "[1,3]" before LitJson maps it to the enum list. A null value keeps the previous
        // list.
        string str = "[" + value + "]";
        this.requirementsForCharacterClass = LitJson.JsonMapper.ToObject<List<CharacterInfoVO.CharacterClass>>(str);
      }
    }
  }

  public string req_char_family
  {
    set
    {
      if (value != null)
      {
        // Assigning twice keeps the families from both assignments.
        this.requirementsForCharacterFamily.AddRange(Util.SplitByComma(value));
      }
    }
  }

  public EquipmentCharacterCompatibility CharacterRequirements
  {
    get
    {
      // Built once from the values present at first access. req_char_min_lv is passed as a copied
      // int, so later changes to it are not seen by the cached object.
      if (this.characterRequirements == null)
      {
        this.characterRequirements = new EquipmentCharacterCompatibility(this.req_char_min_lv, this.requirementsForCharacterClass, this.requirementsForCharacterFamily);
      }
      return this.characterRequirements;
    }
  }

  public string Description
  {
    get
    {
      // An empty string from GetDescription is cached as well, so the lookup runs only once even
      // when no description exists.
      if (this.description == null)
      {
        this.description = this.GetDescription();
      }
      return this.description;
    }
  }

  public override ItemInfoVO NextEvolution
  {
    get
    {
      return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.equipments.Find((EquipmentInfoVO q) => q.id == this.next_evolution);
    }
  }

  public string GetTypeName(bool isPlural = false)
  {
    string text = Enum.GetName(this.item_type.GetType(), this.item_type);
    if (isPlural)
    {
      text += "s";
    }
    return text;
  }

  /// <summary>
  /// The folder is the plural type name, so Weapon gives "Weapons".
  /// </summary>
  public override string GetSpriteFolder()
  {
    return this.GetTypeName(true);
  }

  protected override string GetName()
  {
    string name = base.GetName();
    WordVO wordVO = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.equipments_name.Find((WordVO w) => w.id == this.id);
    if (wordVO != null)
    {
      name = wordVO.GetWord(ClientSetting.Instance.GetGameLocale());
    }
    return name;
  }

  protected string GetDescription()
  {
    string text = string.Empty;
    WordVO wordVO = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.equipments_description.Find((WordVO w) => w.id == this.id);
    if (wordVO != null)
    {
      text = wordVO.GetWord(ClientSetting.Instance.GetGameLocale());
    }
    return text;
  }

  /// <summary>
  /// Joins the class names with "-" and pluralizes each one when asked. Tank and Mage give
  /// "Tank-Mage", or "Tanks-Mages" when plural, and an empty list gives "".
  /// </summary>
  public string GetRequireCharacterClassName(bool isPlural = false)
  {
    string text = string.Empty;
    foreach (CharacterInfoVO.CharacterClass characterClass in this.requirementsForCharacterClass)
    {
      if (!string.IsNullOrEmpty(text))
      {
        text += "-";
      }
      text += Enum.GetName(characterClass.GetType(), characterClass);
      if (isPlural)
      {
        text += "s";
      }
    }
    return text;
  }

  public UnityEngine.Sprite RequireCharacterClassSprite
  {
    get
    {
      // With no class requirements this looks up plain "CharacterClass". Whatever sprite is found
      // first stays cached.
      string text = "CharacterClass" + this.GetRequireCharacterClassName(false);
      if (this.requireCharacterClassSprite == null)
      {
        this.requireCharacterClassSprite = SpriteManager.Instance.GetImage(text);
      }
      return this.requireCharacterClassSprite;
    }
  }

  public List<string> DroppableEvents
  {
    get
    {
      // droppable_in_events is parsed as a JSON string array. When it is null or empty, an empty
      // list is cached and returned instead of null.
      if (this.droppableEvents == null && !string.IsNullOrEmpty(this.droppable_in_events))
      {
        this.droppableEvents = LitJson.JsonMapper.ToObject<List<string>>(this.droppable_in_events);
      }
      if (this.droppableEvents == null)
      {
        this.droppableEvents = new List<string>();
      }
      return this.droppableEvents;
    }
  }

    public enum ItemBrand
    {
        None,
        RubyDragon,
        Mythril,
        angelic,
        Red,
        Green,
        Blue,
        ClassBrand,
        Element,
        Special_character,
        Common_weapon,
        Common_armor,
        Weapon_set,
        Armor_set,
        Weapon,
        Armor,
        Rune,
        Character,
        Normal,
        Rare,
        Veryrare,
        Unique
    }

  public enum ItemRarity
  {
    None,
    Normal,
    Rare,
    Veryrare,
    Unique,
    Legendary
  }

  public enum ItemType
  {
    None,
    Weapon,
    Armor,
    Anvil,
    Material,
    Rune
  }

  public enum ItemWeight
  {
    None,
    Light,
    Medium,
    Heavy
  }
}
