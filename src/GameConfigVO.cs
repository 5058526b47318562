/// <summary>
/// One game setting from the CMS (game_config); value is a number or a text as the CMS holds it.
/// </summary>
public class GameConfigVO
{
	public string key;
	public object value;
}
