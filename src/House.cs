/// <summary>
/// Holds a house leader's name and score as public fields.
/// </summary>
public class House {
	public string name;
	public int score;

	public House (string name, int color, string expiresAt, int score, int card) {
		this.name = name;
		this.score = score;
	}
}
