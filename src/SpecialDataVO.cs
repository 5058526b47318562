/// <summary>
/// One level a special event opens, at one difficulty.
/// </summary>
public class SpecialDataVO
{
	public string level_id;
	public string difficulty;
}
