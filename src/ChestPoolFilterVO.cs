/// <summary>
/// Read-only chest pool rule: within its pool, tried in priority order, it matches items by id,
/// stars, class, brand, type and rarity where set, and scales their drop weight by
/// drop_chance_multiplier.
/// </summary>
public class ChestPoolFilterVO
{
    public readonly string pool_id;
    public readonly int priority;
    public readonly string item_cms_id;
    public readonly InventoryType inventory_type;
    public readonly int? filter_stars;
    public readonly CharacterInfoVO.CharacterClass? filter_class;
    public readonly EquipmentInfoVO.ItemBrand? filter_brand;
    public readonly EquipmentInfoVO.ItemType? filter_type;
    public readonly EquipmentInfoVO.ItemRarity? filter_rarity;
    public readonly float drop_chance_multiplier;
}
