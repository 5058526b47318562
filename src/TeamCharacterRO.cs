/// <summary>
/// One character of a team and the position it takes.
/// </summary>
public class TeamCharacterRO
{
	public string iuid;
	public int position;
}
