/// <summary>
/// Obstacle part shape: a line or an area.
/// </summary>
public enum ObstaclePartType {
	Line = 0,
	Area = 1,
}
