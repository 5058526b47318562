/// <summary>
/// Pairs a board slot with one integer statistic value.
/// </summary>
public struct BaseSlotStatistics {
	public UnitSlot slot;
	public int statValue;
}
