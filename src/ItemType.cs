/// <summary>
/// Membership list entry kinds: users, join steps, role change, leave, kick-out, co-op room.
/// </summary>
public enum ItemType {
	CURRENT_USER = 0,
	USER = 1,
	JOIN_IMMEDIATE = 2,
	JOIN = 3,
	JOIN_ACCEPTED = 4,
	REJECT = 5,
	CHANGED_ROLE = 6,
	LEAVE = 7,
	KICK_OUT = 8,
	JOIN_COOP_ROOM = 9,
}
