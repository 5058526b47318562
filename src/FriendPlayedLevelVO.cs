/// <summary>
/// A player's record on one level (played_levels of a PlayerRO); for friends, the friend it
/// belongs to is set when it is placed on the world map.
/// </summary>
public class FriendPlayedLevelVO
{
	public string level_id;
	public int last_score;
	public int max_score;
	public int play_count;

	public PlayerRO player;

	/// <summary>
	/// The level this record is about; null when the CMS has no such level.
	/// </summary>
	public LevelVO Level
	{
		get
		{
			if (string.IsNullOrEmpty(level_id))
			{
				return null;
			}
			return ApiHandleService<LevelService>.Instance.GetLevel(level_id);
		}
	}
}
