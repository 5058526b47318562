using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A special event: the levels it opens and when. start_date is the event's day until
/// SpecialEventService adds its start hour and works out end_date.
/// </summary>
public class SpecialEventsVO
{
	public string id;
	public DateTime start_date;
	public DateTime end_date;
	public string start_time;
	public int duration;
	public bool all_day;
	public List<SpecialDataVO> LevelData = new List<SpecialDataVO>();

	/// <summary>
	/// Time to the start of an upcoming event, or to the end of a running one.
	/// </summary>
	public TimeSpan timeDiff;
	public bool hasBeenSeen;
	public bool IsNotifyOn;

	public string EventName
	{
		get { return Singleton<SpecialEventService>.Instance.GetEventName(id); }
	}

	public string EventDescription
	{
		get { return Singleton<SpecialEventService>.Instance.GetEventDescription(id); }
	}

	public void LaunchEvent()
	{
		timeDiff = end_date - Singleton<TimeManager>.Instance.GetGameTime();
	}

	public void ExpireEvent()
	{
		timeDiff = TimeSpan.Zero;
		IsNotifyOn = false;
	}

	/// <summary>
	/// The events of the CMS rows that have not ended by currentTime: rows sharing an id and a day
	/// become one event with a level each.
	/// </summary>
	public static List<SpecialEventsVO> getSpecialEventsVOList(List<SpecialEventsRaw> rawEvents, DateTime currentTime)
	{
		List<SpecialEventsVO> result = new List<SpecialEventsVO>();
		if (rawEvents == null)
		{
			return result;
		}

		Dictionary<string, SpecialEventsVO> events = new Dictionary<string, SpecialEventsVO>();
		foreach (SpecialEventsRaw raw in rawEvents)
		{
			if (raw == null || string.IsNullOrEmpty(raw.id) || string.IsNullOrEmpty(raw.level_id))
			{
				continue;
			}

			DateTime day;
			if (raw.everyday > 0)
			{
				day = currentTime.Date;
			}
			else if (!DateTime.TryParse(raw.start_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
			{
				ConsoleLog.LogErrorFormat("SpecialEventsVO : start_date '{0}' of event {1} is not a date.", raw.start_date, raw.id);
				continue;
			}
			day = day.Date;

			if (GetEnd(raw, day) <= currentTime)
			{
				continue;
			}

			string key = raw.id + "|" + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			SpecialEventsVO specialEvent;
			if (!events.TryGetValue(key, out specialEvent))
			{
				specialEvent = new SpecialEventsVO();
				specialEvent.id = raw.id;
				specialEvent.start_date = day;
				specialEvent.start_time = raw.start_time;
				specialEvent.duration = raw.duration;
				specialEvent.all_day = raw.all_day;
				events[key] = specialEvent;
				result.Add(specialEvent);
			}

			SpecialDataVO levelData = new SpecialDataVO();
			levelData.level_id = raw.level_id;
			levelData.difficulty = raw.difficulty;
			specialEvent.LevelData.Add(levelData);
		}
		return result;
	}

	/// <summary>
	/// The end as SpecialEventService works it out: the next midnight for an all-day event, else
	/// the start time plus the duration.
	/// </summary>
	private static DateTime GetEnd(SpecialEventsRaw raw, DateTime day)
	{
		if (raw.all_day)
		{
			return day.AddDays(1);
		}

		DateTime startTime;
		if (!DateTime.TryParseExact(raw.start_time, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out startTime))
		{
			return day.AddDays(1);
		}
		return day.Add(startTime.TimeOfDay).AddSeconds(raw.duration);
	}
}
