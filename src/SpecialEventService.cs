/*
 * Keeps the game's special events and sorts them into available, upcoming and future lists by
 * comparing their start and end times with game time. Init fills the localized name and
 * description tables from CMS data, and GetEventName and GetNotificationMessage read them.
 * ProcessSpecialEvents builds the master list, computes each event's real start and end, sorts it
 * into a list, restores its seen and notify flags from local files, schedules notifications and
 * starts image downloads. A coroutine started in Start runs once a second, moving upcoming events
 * into available when they start and dropping available events when they end.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CielaSpike;
using UnityEngine;

public class SpecialEventService : Singleton<SpecialEventService> 
{
	/// <summary>
	/// Local file names for the per-event flags: the notify flag is stored under GetUniqueID, and
	/// the seen flag under GetBadgeID.
	/// </summary>
	const string NOTIFICATION_FILENAME = "Notifications";
	const string EVENTBADGE_FILENAME = "SpecialEventsBadge";
	bool debugMode;
	int amount;

	public Dictionary<string, MultiLanguageTextVO> special_events_name = new Dictionary<string, MultiLanguageTextVO>();
	public Dictionary<string, MultiLanguageTextVO> special_events_description = new Dictionary<string, MultiLanguageTextVO>();

	public List<SpecialEventsVO> masterSpecialEvents = new List<SpecialEventsVO>();
	public List<SpecialEventsVO> availableEvents = new List<SpecialEventsVO>();
	public List<SpecialEventsVO> upcomingEvents = new List<SpecialEventsVO>();
    public List<SpecialEventsVO> futureEvents = new List<SpecialEventsVO>();


	/// <summary>
	/// ProcessSpecialEvents adds to these lists without emptying them, so calling this first keeps
	/// a rerun from adding each event twice; the name and description tables are left alone.
	/// </summary>
	public void ClearEventsData()
	{
		masterSpecialEvents.Clear();
		availableEvents.Clear();
		upcomingEvents.Clear();
        futureEvents.Clear();
	}

	void Start()
	{
		StartCoroutine(CheckAvailability());
	}

    /// <summary>
    /// Entries are keyed by their id, so a repeated id keeps the last entry parsed; entries that
    /// fail to parse are skipped.
    /// </summary>
    public void Init()
    {
        foreach (JsonData data in CMSinfoService.Instance.cmsInfo.special_events_name)
        {
            MultiLanguageTextVO singleData = MultiLanguageTextVO.Parse(data);
            if (singleData != null)
            {
                special_events_name[singleData.id] = singleData;
            }
        }

        foreach (JsonData data in CMSinfoService.Instance.cmsInfo.special_events_description)
        {
            MultiLanguageTextVO singleData = MultiLanguageTextVO.Parse(data);
            if (singleData != null)
            {
                special_events_description[singleData.id] = singleData;
            }
        }
    }
    	// check online event every seconds
	IEnumerator CheckAvailability()
	{
		while(true)
		{
			// Nothing moves until TimeManager reports an updated game time.
			if(TimeManager.Instance.IsUpdated() && availableEvents!= null)
			{
				for(int i=0; i < availableEvents.Count; i++)
				{
					availableEvents[i].timeDiff = availableEvents[i].end_date - TimeManager.Instance.GetGameTime();

					if(availableEvents[i].timeDiff.TotalMilliseconds < 0)
					{
						ExpireEvent(availableEvents[i]);
						// ExpireEvent has removed this entry, so the index steps back to check the
						// element that moved into its place.
						i--;
					}
				}
			}

            if (TimeManager.Instance.IsUpdated() && upcomingEvents != null)
            {
                for (int i = 0; i < upcomingEvents.Count; i++)
                {
                    upcomingEvents[i].timeDiff = upcomingEvents[i].start_date - TimeManager.Instance.GetGameTime();

                    if (upcomingEvents[i].timeDiff.TotalMilliseconds < 0)
                    {
                        // LaunchEvent appends the event to the end of availableEvents without
                        // re-sorting it, and it gets its timeDiff on the next pass; futureEvents
                        // is never checked here.
                        LaunchEvent(upcomingEvents[i]);
                        i--;
                    }
                }
            }
			yield return new WaitForSeconds(1);
      	}
	}

	void DebugEvents()
    {
        foreach (SpecialEventsVO specialVO in masterSpecialEvents)
        {
            for (int i = 0; i < specialVO.LevelData.Count; i++)
            {
                LevelVO specialLevel = ApiHandleService<LevelService>.Instance.GetLevel(specialVO.LevelData[i].level_id);
                }
        }
    }

	public IEnumerator ProcessSpecialEvents()
	{
		DateTime currentTime = new DateTime();

		bool t = true;

		// Game time is read on the Unity thread. The master list is built on the background
		// thread Thread Ninja returns to; the filtering into the shared lists runs on the Unity thread.
		yield return Ninja.JumpToUnity;
			currentTime = TimeManager.Instance.GetGameTime();
		yield return Ninja.JumpBack;

		// The list is built on the background thread with the game time read on the Unity thread,
		// then sorted by start_date, earliest first.
		masterSpecialEvents = SpecialEventsVO.getSpecialEventsVOList(CMSinfoService.Instance.cmsInfo.special_events, currentTime);

		masterSpecialEvents.Sort( (SpecialEventsVO s1, SpecialEventsVO s2) => {return s1.start_date.CompareTo(s2.start_date);} );

		// Back on the Unity thread before the shared lists are filled, and for StartCoroutine and
		// the image downloads, which must run there.
		yield return Ninja.JumpToUnity;

		foreach (SpecialEventsVO specialVO in masterSpecialEvents)
		{
			// Events with no level data are left in the master list but placed in none of the
			// three lists.
			if( specialVO == null || specialVO.LevelData == null || specialVO.LevelData.Count == 0 )
			{
				continue;
			}
				
			LevelVO specialLevel = ApiHandleService<LevelService>.Instance.GetLevel(specialVO.LevelData[0].level_id);

			if(specialLevel == null)
			{
				ConsoleLog.LogError("Invalid Special Event Level:" + specialVO.id + ", " + specialVO.LevelData[0].level_id);
				continue;
			}

            if (specialVO.all_day)
            {
                specialVO.end_date = specialVO.start_date.AddDays(1);
            }
            else
            {
                try
                {
                    // This first parse only checks the format: a bad start_time logs the error and
                    // drops the event from all three lists.
                    DateTime.ParseExact(specialVO.start_time, "HH:mm", CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogErrorFormat("start_time format is wrong '{0}', {1}", ex.Message, ex.StackTrace);
                    continue;
                }

                DateTime startTime = DateTime.ParseExact(specialVO.start_time, "HH:mm", CultureInfo.InvariantCulture);
                // The time of start_time is added. For example, "09:30" moves the start 9 hours
                // and 30 minutes past start_date.
                specialVO.start_date = specialVO.start_date.Add(startTime.TimeOfDay);

                // The duration is in seconds. For example, a start_date at midnight with
                // start_time "18:00" and a duration of 7200 gives 18:00 to 20:00.
                double duration = specialVO.duration;
                specialVO.end_date = specialVO.start_date.AddSeconds(duration);
            }
			TimeSpan timeDiffStart = specialVO.start_date - currentTime;
			TimeSpan timeDiffEnd = specialVO.end_date - currentTime;

			// Available means it has started and not yet ended; an event starting exactly now
			// matches neither this branch nor the next one.
			if (timeDiffStart.TotalMilliseconds < 0 && timeDiffEnd.TotalMilliseconds > 0) 
			{
				ConsoleLog.Log("This event is available: " + specialVO.id);
				bool? hasBeenSeen = Singleton<LocalDataService>.Instance.GetBoolFromFile(GetBadgeID(specialVO).ToString(),
					EVENTBADGE_FILENAME);
				// The bool? compared with true is false when nothing is stored, so the VO's own
				// hasBeenSeen value is kept unless the file holds true.
				if (hasBeenSeen == t && hasBeenSeen.HasValue)
				{
					specialVO.hasBeenSeen = hasBeenSeen.Value;
				}
				availableEvents.Add(specialVO);
			}
            else if (timeDiffStart.TotalMilliseconds > 0 && timeDiffStart.Days < GameConfig.Instance.SpecialEventsVisibilityInDaysAhead)
            {
                ConsoleLog.Log("This event is upcoming: " + specialVO.id);
                upcomingEvents.Add(specialVO);
                bool? isChecked = Singleton<LocalDataService>.Instance.GetBoolFromFile(GetUniqueID(specialVO).ToString(), NOTIFICATION_FILENAME);
                // Only a stored true turns the reminder on and schedules it for the event's start;
                // a missing value or false leaves it off.
                if (isChecked == t && isChecked.HasValue)
                {
					specialVO.IsNotifyOn = isChecked.Value; 
                    LocalNotificationManager.Instance.AddToNotificationList(GetUniqueID(specialVO), Application.productName, GetNotificationMessage(specialVO), specialVO.start_date);
                }
                else
                {
                    specialVO.IsNotifyOn = false;
                }
            }

            else
            {
                ConsoleLog.Log("This event is future event: " + specialVO.id);
                futureEvents.Add(specialVO);
                bool? isChecked = Singleton<LocalDataService>.Instance.GetBoolFromFile(GetUniqueID(specialVO).ToString(), NOTIFICATION_FILENAME);
                if (isChecked == t && isChecked.HasValue)
                {
                    specialVO.IsNotifyOn = isChecked.Value;
                    LocalNotificationManager.Instance.AddToNotificationList(GetUniqueID(specialVO), Application.productName, GetNotificationMessage(specialVO), specialVO.start_date);
                }
                else
                {
                    specialVO.IsNotifyOn = false;
                }
            }
            
		}

        // Available events are ordered by soonest end, the other two lists by soonest start.
        availableEvents.Sort((SpecialEventsVO s1, SpecialEventsVO s2) => { return s1.end_date.CompareTo(s2.end_date); });

        upcomingEvents.Sort((SpecialEventsVO s1, SpecialEventsVO s2) => { return s1.start_date.CompareTo(s2.start_date); });

        futureEvents.Sort((SpecialEventsVO s1, SpecialEventsVO s2) => { return s1.start_date.CompareTo(s2.start_date); });

		// Images are requested one event at a time, in list order.
		foreach (SpecialEventsVO specialVO in availableEvents)
		{
			yield return StartCoroutine(GetImagesForEvent(specialVO));
		}
		foreach (SpecialEventsVO specialVO in upcomingEvents)
		{
			yield return StartCoroutine(GetImagesForEvent(specialVO));
		}
		foreach (SpecialEventsVO specialVO in futureEvents)
		{
			yield return StartCoroutine(GetImagesForEvent(specialVO));
		}
        LocalNotificationManager.Instance.CancelAllAndroidNotification();
	}

	void ExpireEvent(SpecialEventsVO specialVO)
	{
		availableEvents.Remove(specialVO);
		specialVO.ExpireEvent();
	}

	void LaunchEvent(SpecialEventsVO specialVO)
	{
		availableEvents.Add(specialVO);
		upcomingEvents.Remove(specialVO);
		specialVO.LaunchEvent();
	}	

	IEnumerator GetImagesForEvent(SpecialEventsVO specialVO)
	{
		// The level is looked up again by the first level id. Events in the three lists already
		// passed that check in ProcessSpecialEvents, and the image is stored under the event's id.
		LevelVO specialLevel = ApiHandleService<LevelService>.Instance.GetLevel(specialVO.LevelData[0].level_id);
		NetworkManager.Instance.DownloadImageFromWeb(specialVO.id, specialLevel.src_url, null, false);
		yield return null;
	}
	
	/// <summary>
	/// Returns the master entry at index, or logs an error and returns null when index is not below
	/// Count.
	/// </summary>
	public SpecialEventsVO GetSpecialEventsLevel(int index)
	{
		if(masterSpecialEvents.Count > index)
		{
			return masterSpecialEvents[index];
		}
		ConsoleLog.LogErrorFormat("GetSpecialEventsVO : {0} is not found.", index);
		return null;
	}

	/// <summary>
	/// Matches on the event's id, not on a level id.
	/// </summary>
	public SpecialEventsVO GetSpecialEventsLevel(string levelID)
	{
		int index = masterSpecialEvents.FindIndex(s1 => s1.id.Equals(levelID));
		if(index > -1)
		{
			return masterSpecialEvents[index];
		}
		ConsoleLog.LogErrorFormat("GetLevel : {0} is not found.", levelID);
		return null;
    }

	/// <summary>
	/// Same lookup over availableEvents only, logging a warning instead of an error.
	/// </summary>
	public SpecialEventsVO GetAvailableSpecialEventsLevel(string levelID)
	{
		int index = availableEvents.FindIndex(s1 => s1.id.Equals(levelID));
		if(index > -1)
		{
			return availableEvents[index];
		}
		ConsoleLog.LogWarningFormat("GetLevel : {0} is not found.", levelID);
		return null;
	}

    /// <summary>
    /// A string hash with seed 17 and multiplier 31 over the id followed by start_date's string
    /// form. For example, "a" gives 17*31+97 = 624, and int overflow wraps. Changing start_date
    /// changes the key, so saved flags no longer match.
    /// </summary>
    public int GetUniqueID(SpecialEventsVO specialVO)
    {
        return System.Linq.Enumerable.Aggregate(specialVO.id + specialVO.start_date, 17, (hash, c) => hash * 31 + c);
    }

    /// <summary>
    /// The "_Badge" suffix gives a different key from GetUniqueID for the same event.
    /// </summary>
    public int GetBadgeID(SpecialEventsVO specialVO)
    {
        return System.Linq.Enumerable.Aggregate(specialVO.id + specialVO.start_date + "_Badge", 17, (hash, c) => hash * 31 + c);
    }

    /// <summary>
    /// The localized template gets the event name in {0}, which is empty if the id has no name
    /// entry.
    /// </summary>
    public string GetNotificationMessage(SpecialEventsVO specialVO)
    {
        return string.Format(Util.GetWord("event_is_available", "{0} is available!"), GetEventName(specialVO.id));
    }

    /// <summary>
    /// An empty string comes back for a null or empty id or one missing from the table.
    /// </summary>
    public string GetEventName(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            if (special_events_name.ContainsKey(id))
            {
                return special_events_name[id].GetMessage();
            }
        }
       
        return string.Empty;
    }

    /// <summary>
    /// Same lookup as GetEventName, over the description table.
    /// </summary>
    public string GetEventDescription(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            if (special_events_description.ContainsKey(id))
            {
                return special_events_description[id].GetMessage();
            }
        }
       
        return string.Empty;
    }
}
