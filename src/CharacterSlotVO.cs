/// <summary>
/// Holds a slot's id, its display order, the id of the item it holds, a private slot type and a
/// fill state.
/// </summary>
public class CharacterSlotVO {
	private enum SlotType {
		None		= 0,
		Armor		= 1,
		Weapon		= 2,
		ActiveAbility= 3,
	}

	private enum SlotState {
		Empty		= 0,
		Fill		= 1,
		Blocked		= 2,
	}

	private int slot_id;
	private int order;
	private string item_id;
	private SlotType slot_type;
	private SlotState slot_state;
}
