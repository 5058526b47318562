/// <summary>
/// Playtest summary: win flag, wave count, score, and attack and damage totals.
/// </summary>
public struct PlaytestResult {
	public bool win;
	public int waveCount;
	public int score;
	public int totalAttack;
	public int totalDamage;
}
