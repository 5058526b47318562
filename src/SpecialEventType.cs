/// <summary>
/// Special event type: solo or clan.
/// </summary>
public enum SpecialEventType {
	SOLO = 0,
	CLAN = 1,
}
