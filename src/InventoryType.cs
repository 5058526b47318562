/// <summary>
/// Inventory category: character, equipment or inbox; Character is the default.
/// </summary>
public enum InventoryType {
	Character = 0,
	Equipment = 1,
	Inbox = 2,
}
