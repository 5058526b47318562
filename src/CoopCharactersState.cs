/// <summary>
/// state players action of a charectres
/// </summary>
public class CoopCharactersState
{
	public string iuid;
	public int x;
	public int y;
	public int attackOrder;
	public bool isActive;
}
