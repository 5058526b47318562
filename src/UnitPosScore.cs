/// <summary>
/// Pairs a player unit and a board position with an integer score.
/// </summary>
public struct UnitPosScore {
	public PlayerCharacterUnit unit;
	public IntVector2 pos;
	public int score;
}
