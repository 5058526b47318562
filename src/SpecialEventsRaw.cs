/// <summary>
/// One row of the CMS special_events: one level of an event. Rows with the same id and start_date
/// make one event (SpecialEventsVO.getSpecialEventsVOList). start_date is a local date
/// "yyyy-MM-dd"; an everyday event (everyday > 0) runs every day instead; start_time "HH:mm" and
/// duration (seconds) give its hours unless all_day is set.
/// </summary>
public class SpecialEventsRaw
{
	public string id;
	public string level_id;
	public string difficulty;
	public string start_date;
	public string start_time;
	public int duration;
	public bool all_day;
	public int everyday;
}
