/// <summary>
/// One row of the clan leaderboard (APIGetTopClanLeaderboard); clan_logo is the badge number.
/// </summary>
public class TopClanEntryVO
{
	public string clan_name;
	public int member;
	public int score;
	public string clan_logo;
}
