/// <summary>
/// One part of an area of effect, as the CMS draws it (y up): a line from offset along direction,
/// or an area around offset, length slots far. The board counts rows downwards, so the inverted
/// vectors turn y around.
/// </summary>
public class AOEPart
{
	public AOEPartType type;
	public int length;
	public int offset_x;
	public int offset_y;
	public int direction_x;
	public int direction_y;

	public int Length
	{
		get { return length; }
	}

	public IntVector2 GetInvertedOffset()
	{
		return new IntVector2(offset_x, -offset_y);
	}

	public IntVector2 GetInvertedDirection()
	{
		return new IntVector2(direction_x, -direction_y);
	}
}
