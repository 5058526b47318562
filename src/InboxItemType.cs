/// <summary>
/// Kind of inbox item; None is the zero default.
/// </summary>
public enum InboxItemType {
	None = 0,
	Currency = 1,
	Gacha = 2,
	Energy = 3,
	Fame = 4,
}
