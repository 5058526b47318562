/*
 * Holds the shared definition fields of an item type as read from CMS data, plus lazily built
 * views of them. Stats and sell price are interpolated by level between each min and max value, up
 * to max_level. Abilities, required materials, sprite, icon and name are each built on first
 * access and cached in fields. Subclasses change the name lookup, sprite folder and next evolution
 * through the virtual members.
 */
using System.Collections.Generic;

public class ItemInfoVO
{
  public string id;

  public string family;

  public int stars;

  public int max_stars;

  public string src;

  public DamageType damage_type;

  public int min_physical_attack;

  public int max_physical_attack;

  public int min_magical_attack;

  public int max_magical_attack;

  public int min_physical_defense;

  public int max_physical_defense;

  public int min_magical_defense;

  public int max_magical_defense;

  public int min_hitpoints;

  public int max_hitpoints;

  public int sc1_min_sell_price;

  public int sc1_max_sell_price;

  public string next_evolution;

  public float default_drop_distribution;

  public string abilities;

  public int exp_worth;

  public int exp_required_to_max_level;

  public int sc1_cost_for_consuming;

  public int sc1_required_for_evolution;

  public int max_level;

  public int inventory_id;

  public float default_gacha_distribution_single;

  public float default_gacha_distribution_multiple;

  /// <summary>
  /// Nullable so an absent amount can be told apart from a set one. StackableAmount reads an absent
  /// amount as 0.
  /// </summary>
  public int? stackable_amount;

  /// <summary>
  /// JSON array of materials, parsed by RequiredMaterial. An empty string means no materials.
  /// </summary>
  public string evo_mat_needed = string.Empty;

  private List<AbilityVO> AbilityList;

  private List<MaterialRequireVO> requiredMaterial;

  protected UnityEngine.Sprite sprite;

  protected UnityEngine.Sprite icon;

  protected string name;

  public int StackableAmount
  {
    get
    {
      int? nullable = this.stackable_amount;
      return nullable.HasValue ? this.stackable_amount.Value : 0;
    }
  }

  public List<AbilityVO> Abilities
  {
    get
    {
      // Parsed once from the abilities string. ResetAbilities clears the cache so the next access
      // parses again.
      if (this.AbilityList == null)
      {
        this.AbilityList = AbilityVO.GetAbilityList(this.abilities);
      }
      return this.AbilityList;
    }
  }

  public void ResetAbilities()
  {
    this.AbilityList = null;
  }

  public List<MaterialRequireVO> RequiredMaterial
  {
    get
    {
      // An empty evo_mat_needed, or a parse that yields null, caches an empty list.
      if (this.requiredMaterial == null && !string.IsNullOrEmpty(this.evo_mat_needed))
      {
        this.requiredMaterial = LitJson.JsonMapper.ToObject<List<MaterialRequireVO>>(this.evo_mat_needed);
      }
      if (this.requiredMaterial == null)
      {
        this.requiredMaterial = new List<MaterialRequireVO>();
      }
      return this.requiredMaterial;
    }
  }

  public Stats GetStats(int level)
  {
    // Each stat is interpolated separately between its own min and max, using the same level and
    // max_level for all of them.
    return new Stats(LevelInterpolator.GetValue(this.min_hitpoints, this.max_hitpoints, this.max_level, level), LevelInterpolator.GetValue(this.min_physical_attack, this.max_physical_attack, this.max_level, level), LevelInterpolator.GetValue(this.min_magical_attack, this.max_magical_attack, this.max_level, level), LevelInterpolator.GetValue(this.min_physical_defense, this.max_physical_defense, this.max_level, level), LevelInterpolator.GetValue(this.min_magical_defense, this.max_magical_defense, this.max_level, level), this.damage_type);
  }

  public int GetSellPrice(int level)
  {
    return LevelInterpolator.GetValue(this.sc1_min_sell_price, this.sc1_max_sell_price, this.max_level, level);
  }

  public virtual UnityEngine.Sprite Sprite
  {
    get
    {
      if (this.sprite == null)
      {
        this.sprite = SpriteManager.Instance.GetImage(this.src);
      }
      // A missing image falls back to the shared empty sprite, which is then cached.
      if (this.sprite == null)
      {
        this.sprite = SpriteManager.Instance.EmptySprite;
      }
      return this.sprite;
    }
  }

  public UnityEngine.Sprite Icon
  {
    get
    {
      if (this.icon == null)
      {
        // Looks up src with "_icon" appended, so src "sword" gives "sword_icon". When no icon
        // exists, the full sprite is reused.
        this.icon = SpriteManager.Instance.GetImage(this.src + "_icon", false);
      }
      if (this.icon == null)
      {
        this.icon = this.Sprite;
      }
      return this.icon;
    }
  }

  public string Name
  {
    get
    {
      // If a subclass lookup returns null, the name stays uncached and is looked up again on the
      // next access.
      if (this.name == null)
      {
        this.name = GetName();
      }
      return this.name;
    }
  }

  public virtual ItemInfoVO NextEvolution
  {
    get
    {
      return null;
    }
  }

  protected virtual string GetName()
  {
    return this.id;
  }

  public virtual string GetSpriteFolder()
  {
    return "items";
  }

  /// <summary>
  /// Prefixes the sprite folder, giving "IconSize/items" here or "IconSize/Weapons" for a weapon.
  /// </summary>
  public virtual string GetIconFolder()
  {
    return "IconSize/" + this.GetSpriteFolder();
  }

  public bool IsStackable()
  {
    int? nullable = this.stackable_amount;
    // Only amounts above 1 count as stackable, so null, 0 and 1 do not.
    return nullable.HasValue && this.stackable_amount.Value > 1;
  }
}
