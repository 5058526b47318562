/// <summary>
/// Equipment slot description that adds an item type to the base slot fields.
/// </summary>
public class EquipmentSlotInfoVO : CharacterSlotInfoVO
{
	// place where this item fit
	public EquipmentInfoVO.ItemType item_type;
}
