using System.Collections.Generic;

/// <summary>
/// One unit of a level design's queue (unit_queue, boss_unit): which enemy, what kind of unit,
/// its element, how many and how likely (min, max, weight), its abilities and, when set, the slot
/// it takes (x, y). The chests it drops are dealt out when the level starts.
/// </summary>
public class UnitInfoVO
{
	public string id;
	public UnitTypeEnum type;
	public ElementalTypes? element;
	public int min;
	public int max;
	public float weight;
	public List<string> abilities;
	public int? x;
	public int? y;

	public List<ChestReward> chests;

	/// <summary>
	/// The slot the design puts the unit in; null to let the wave choose.
	/// </summary>
	public IntVector2? getPosition()
	{
		if (x == null || y == null)
		{
			return null;
		}
		return new IntVector2(x.Value, y.Value);
	}
}
