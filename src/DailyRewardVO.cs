/// <summary>
/// The reward of one day of the daily login calendar (daily_reward).
/// </summary>
public class DailyRewardVO
{
	public int day;
	public string reward_id;
	public int reward_amt;
}
