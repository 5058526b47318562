/// <summary>
/// One part of an obstacle pattern, as the CMS draws it (y up from the bottom row): a line from
/// origin along direction, or an area around origin, length slots far.
/// </summary>
public class ObstaclePart
{
	public ObstaclePartType type;
	public int length;
	public int origin_x;
	public int origin_y;
	public int direction_x;
	public int direction_y;

	/// <summary>
	/// The origin on the board, whose rows count downwards from the top.
	/// </summary>
	public IntVector2 GetCorrectedOrigin(int boardHeight)
	{
		return new IntVector2(origin_x, boardHeight - 1 - origin_y);
	}

	public IntVector2 GetInvertedDirection()
	{
		return new IntVector2(direction_x, -direction_y);
	}
}
