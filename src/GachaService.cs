/*
 * Builds the current gacha schedule from CMS data and performs gacha pulls. ProcessGachaEvents is
 * a Thread Ninja coroutine. It reads the reference date and game time on the Unity thread, then
 * computes each event's start and end on the background thread. It splits events into hidden ones
 * (day 0) and ones open right now, attaches CMS character rows, and returns to the Unity thread to
 * download posters. The lookup methods read the dictionaries it fills, so they return null before
 * it has run; GachaService sends single or multiple pulls and stores the rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CielaSpike;

public class GachaEventService : Singleton<GachaEventService>
{
	private List<GachaEventVO> allGachaEvents = new List<GachaEventVO>();
	private Dictionary<string, GachaEventVO> availableGachaEvents = new Dictionary<string, GachaEventVO>();
    private Dictionary<string, GachaEventVO> hiddenEvents = new Dictionary<string, GachaEventVO>();

	private List<GachaEventCharVO> gachaEventCharList = new List<GachaEventCharVO>();

	public static string TutorialGacha
	{
		get
		{
			return GameConfig.Instance.TutorialGachaEvent;
		}
	}

	public System.Collections.IEnumerator ProcessGachaEvents()
	{
        yield return Ninja.JumpToUnity;
        DateTime refFirstDate = GameConfig.Instance.GachaEventDay1ReferenceDate;
        DateTime currentTime = TimeManager.Instance.GetGameTime();
        yield return Ninja.JumpBack;
		
		// get all gacha event from cms
		allGachaEvents = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.gacha_events;
        if (allGachaEvents == null) yield break;

		// filter negative event.
        for (int i = allGachaEvents.Count-1; i >= 0; i--)
		{
            GachaEventVO gachaVO = allGachaEvents[i];
            if (gachaVO.day < 0)
            {
                allGachaEvents.RemoveAt(i);
            }
		}

        // Max throws on an empty sequence, so at least one event must survive the filter.
        TimeSpan longestDuration = new TimeSpan(0, 0, allGachaEvents.Max(e => e.duration));
        DateTime originalStart = (currentTime - longestDuration).Date;
        DateTime firstDate = originalStart.AddDays(1);
        // maxDay is the cycle length in days: the largest event day plus its whole days of
        // duration. Example: events (day 1, 86400 s) and (day 3, 172800 s) give a longest duration
        // of 2 days and maxDay = max(2, 5) = 5.
        int maxDay = allGachaEvents.Max(e => e.day + (e.duration / 86400));

        for (int day = 0; day < maxDay; day++)
        {
            DateTime currentDate = firstDate.AddDays(day);
            // Continuing the example with now on the 10th at 15:00 and the reference on the 1st:
            // firstDate is the 9th, cycle day 8 % 5 = 3, so the day-3 event starts on the 9th; the
            // 12th (11 % 5 = 1) gives the day-1 event. A date before the reference gives a
            // negative remainder that matches no event.
            int currentDay = (int)(currentDate - refFirstDate).TotalDays % maxDay;

            foreach (GachaEventVO gachaVO in allGachaEvents)
            {
                // The scan covers one cycle, so each cycle day matches one date; day maxDay is
                // cycle day 0.
                if (gachaVO.day % maxDay == currentDay)
                    gachaVO.StartDate = currentDate;
            }
        }
		
        // recalculation date
		foreach (GachaEventVO gachaVO in allGachaEvents)
		{
			// Events flagged everyday start today, whatever the cycle says.
			if (gachaVO.everyday > 0)
			{
				gachaVO.StartDate = currentTime.Date;
			}
		}
		
		availableGachaEvents.Clear();
		hiddenEvents.Clear();
		foreach (GachaEventVO gachaVO in allGachaEvents)
		{
			// set start time
			if (!gachaVO.allDay)
			{
				DateTime startTime = new DateTime();
				try
				{
					if(!string.IsNullOrEmpty(gachaVO.start_time))
					{
						// Parses into today's date with that time, and only TimeOfDay is used, so
						// "18:30" moves a start at midnight to 18:30.
						startTime = DateTime.ParseExact(gachaVO.start_time, "HH:mm", System.Globalization.CultureInfo.InvariantCulture);
					}
				}
				catch(Exception ex){
					ConsoleLog.LogErrorFormat("start_time format is wrong '{0}', {1}", ex.Message, ex.StackTrace);
				}
				
				// A bad or missing value leaves 00:00.
				gachaVO.StartDate = gachaVO.StartDate.Add(startTime.TimeOfDay);
			}
			
			// set end time
			double duration = (double)gachaVO.duration;
			gachaVO.endDate = gachaVO.StartDate.AddSeconds(duration);

			// in case that all_day = true, set endDate.
			if (gachaVO.allDay)
			{
				// Rounds an all-day end up to the next midnight.
				if (gachaVO.endDate.TimeOfDay.TotalSeconds > 0 || gachaVO.endDate <= gachaVO.StartDate)
				{
					// Example: a start at 00:00 with 90000 s ends at 01:00 next day and becomes
					// the midnight after that; a zero duration becomes the next midnight, while
					// exactly 86400 s stays as it is.
					gachaVO.endDate = gachaVO.endDate.Date.AddDays(1);
				}
			}

            // hiddenEvents
            if (gachaVO.day <= 0 && !hiddenEvents.ContainsKey(gachaVO.event_id))
            {
                hiddenEvents.Add(gachaVO.event_id, gachaVO);
                continue;
            }
            else if (gachaVO.day <= 0)
            {
                continue;
            }

            TimeSpan timeDiffStart = gachaVO.StartDate - currentTime;
            TimeSpan timeDiffEnd = gachaVO.endDate - currentTime;

            // Open when start ≤ now ≤ end, both ends inclusive; when several entries share an ID,
            // the first open one is kept.
            if (timeDiffStart.TotalMilliseconds <= 0 && timeDiffEnd.TotalMilliseconds >= 0)
            {
                ConsoleLog.Log("This event is available: " + gachaVO.event_id);

                if (!availableGachaEvents.ContainsKey(gachaVO.event_id))
                {
                    availableGachaEvents.Add(gachaVO.event_id, gachaVO);
                }
                else
                {
                    ConsoleLog.LogError("Duplicate Gacha Events:" + gachaVO.event_id);
                }
            }
		}
		
		// Runs on the background thread, after both dictionaries are filled, because it attaches
		// rows to their events.
		ProcessGachaEventCharaData();
		
		// download all available event posters
        yield return Ninja.JumpToUnity;
		
		foreach(GachaEventVO gachaVO in availableGachaEvents.Values)
		{
			Singleton<NetworkManager>.Instance.DownloadImageFromWeb(gachaVO.event_id, gachaVO.poster_url);
		}

        // A hidden tutorial event gets its poster downloaded as well.
        if (hiddenEvents.ContainsKey(GameConfig.Instance.TutorialGachaEvent))
        {
            GachaEventVO tutorialGachaVO = hiddenEvents[GameConfig.Instance.TutorialGachaEvent];
            Singleton<NetworkManager>.Instance.DownloadImageFromWeb(tutorialGachaVO.event_id, tutorialGachaVO.poster_url);
        }
	}

    public void ProcessGachaEventCharaData()
    {
        // Matched entries are removed from this copy of the CMS list, so each character row is
        // attached to one event only.
        gachaEventCharList = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.gacha_events_char?.ToList();

        if (gachaEventCharList == null) return;

        List<GachaEventVO> allGachaEvents = new List<GachaEventVO>();
        if(availableGachaEvents != null) allGachaEvents.AddRange(availableGachaEvents.Values);
        if(hiddenEvents != null) allGachaEvents.AddRange(hiddenEvents.Values);

        foreach (GachaEventVO gachaEventVO in allGachaEvents)
        {
            if (gachaEventVO == null) continue;
            // Cleared before matching, so a second run does not add the rows twice.
            if (gachaEventVO.characterInfoList == null) gachaEventVO.characterInfoList = new List<GachaEventCharVO>();
            gachaEventVO.characterInfoList.Clear();

            // Backward loop so RemoveAt keeps the remaining indexes valid; IDs match ignoring
            // case.
            for (int i = gachaEventCharList.Count - 1; i >= 0; i--)
            {
                GachaEventCharVO gachaEventChar = gachaEventCharList[i];
                if (gachaEventChar == null) continue;
                if (string.IsNullOrEmpty(gachaEventChar.event_id)) continue;
                if (string.IsNullOrEmpty(gachaEventChar.char_id)) continue;
                if (gachaEventChar.event_id.Equals(gachaEventVO.event_id, StringComparison.OrdinalIgnoreCase))
                {
                    gachaEventVO.characterInfoList.Add(gachaEventChar);
                    gachaEventCharList.RemoveAt(i);
                }
            }
        }
    }

	public GachaEventVO GetGachaEvent(string gachaEventId)
	{
		GachaEventVO gachaEventVO = null;
		
		// Open events are checked before hidden ones, so an ID present in both returns the open
		// one.
		if (availableGachaEvents != null && availableGachaEvents.ContainsKey(gachaEventId))
		{
			gachaEventVO = availableGachaEvents[gachaEventId];
		}

        if (gachaEventVO == null && hiddenEvents.ContainsKey(gachaEventId))
        {
            gachaEventVO = hiddenEvents[gachaEventId];
		}

		return gachaEventVO;
	}

	public GachaEventVO GetAvailableGachaEvent(string gachaEventId)
	{
        if (availableGachaEvents == null || !availableGachaEvents.ContainsKey(gachaEventId))
		{
            return null;
		}

        return availableGachaEvents[gachaEventId];
	}

    public Dictionary<string, GachaEventVO> GetAvailableGachaEvents()
	{
        return availableGachaEvents;
	}

    /// <summary>
    /// Orders by the sum of the two comparer values, ascending; equal sums compare equal, so their
    /// order after sorting is not fixed.
    /// </summary>
    private static int CompareByCurrencyTypeAndGachaType(GachaEventVO event1, GachaEventVO event2)
    {
        return ( event1.CurrencyTypeComparer + event1.GachaTypeComparer).CompareTo( event2.CurrencyTypeComparer + event2.GachaTypeComparer );
    }
    public static Comparison<GachaEventVO> GetSortGachaEventsFunction()
    {
        return (event1, event2) =>
        {
            return CompareByCurrencyTypeAndGachaType(event1, event2);
        };
    }
	
}

public class GachaService : ApiHandleService<GachaService>
{
	public List<PlayerCharacterRO> rewardCharacters = new List<PlayerCharacterRO>();
	public List<PlayerEquipmentRO> rewardEquipments = new List<PlayerEquipmentRO>();

	public string gachaEventID;
	private Action successCallback;
	private Action failCallback;

	/// <summary>
	/// A pull started before the previous one answers replaces the event ID and callbacks, so both
	/// answers use the latest pair.
	/// </summary>
	public void SingleGacha(string gachaEventID, Action successCallback, Action failCallback)
	{
		this.gachaEventID = gachaEventID;
        this.successCallback = successCallback;
        this.failCallback = failCallback;
		
		APIGacha api = new APIGacha(gachaEventID, APIGacha.GachaType.single, GachaCallback);
        Singleton<NetworkManager>.Instance.Send(api, false);
	}

	public void MultipleGacha(string gachaEventID, Action successCallback, Action failCallback)
	{
		this.gachaEventID = gachaEventID;
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		
		APIGacha api = new APIGacha(gachaEventID, APIGacha.GachaType.multiple, GachaCallback);
        Singleton<NetworkManager>.Instance.Send(api, false);
	}
	
	void GachaCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		switch(backendResult)
		{
		case APIRequestClass.BackendResult.Success:
			ParseRewardResult(backendResultData);
			// Rewards are parsed and the player updated before the callback runs; the callbacks
			// are kept after use.
			if(successCallback != null) successCallback();
			break;
	
		case APIRequestClass.BackendResult.Fail:
			ConsoleLog.LogError("GachaCallback[Fail] > " + backendResultData);
			if(failCallback != null) failCallback();
			break;
		}
	}
	
	void ParseRewardResult(string json)
	{
		PlayerRO result = PlayerRO.Parse(json);
		
		// Replaces the reward lists with this pull's characters and equipment only.
		rewardCharacters = result.characters;
		rewardEquipments = result.equipments;
		PlayerService.Instance.player.UpdatePlayer(result);
	}
}
