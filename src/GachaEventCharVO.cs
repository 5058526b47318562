/// <summary>
/// A character a gacha event features (gacha_events_char).
/// </summary>
public class GachaEventCharVO
{
	public string event_id;
	public string char_id;
}
