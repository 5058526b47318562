/// <summary>
/// The player's record on one level, as APIUserLevelsInfo lists it in played_levels.
/// </summary>
public class PlayedLevelsVO
{
	public string level_id;
	public int last_score;
	public int max_score;
	public int play_count;
}
