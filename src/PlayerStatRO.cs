/// <summary>
/// The player's battle and login statistics as the backend sends them in "stat".
/// </summary>
public class PlayerStatRO
{
	public int stage_win_count;
	public int stage_lose_count;
	public float stage_win_percentage;
	public int event_win_count;
	public int event_lose_count;
	public float event_win_percentage;
	public int highest_damage;
	public int total_enemies_defeated;
	public float consecutive_login_days;
	public float total_login_days;
}
