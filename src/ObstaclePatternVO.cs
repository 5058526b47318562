using LitJson;

/// <summary>
/// A pattern of obstacles a wave spawns; pattern is a JSON array of ObstaclePart.
/// </summary>
public class ObstaclePatternVO
{
	public string id;
	public string pattern;

	private ObstaclePart[] parts;

	/// <summary>
	/// The parts of the pattern; empty when it has none.
	/// </summary>
	public ObstaclePart[] GetParts()
	{
		if (parts == null)
		{
			parts = string.IsNullOrEmpty(pattern) ? new ObstaclePart[0] : JsonMapper.ToObject<ObstaclePart[]>(pattern);
		}
		return parts;
	}
}
