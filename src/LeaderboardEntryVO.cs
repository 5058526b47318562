/// <summary>
/// One row of the player leaderboard (APILeaderboardGet).
/// </summary>
public class LeaderboardEntryVO
{
	public int position;
	public int score;
	public int exp;
	public int uuid;
	public string username;
}
