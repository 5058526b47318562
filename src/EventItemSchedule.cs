/*
 * Event list entry that adds a start date, a time range and a notify toggle to EventItem.
 * SetSpecialEvent runs the base fill-in first, then hides the description that the base just set.
 * It also labels the toggle, mirrors IsNotifyOn into it, and formats the local start date and time
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventItemSchedule : EventItem
{
    public Text eventStartDate;
    public Text eventStartTime;
    public Text notifyMe;
    public Toggle notifyButton;

    public static new EventItemSchedule CreateObject(GameObject parent)
    {
        prefabName = "DarkEventItemSchedule";
        return CreateButton<EventItemSchedule>(parent);
    }

    /// <summary>
    /// Builds the prefab named by the prefabName argument.
    /// </summary>
    public static new EventItemSchedule CreateObject(string prefabName, GameObject parent)
    {
        EventItemSchedule.prefabName = prefabName;
        return CreateButton<EventItemSchedule>(parent);
    }

    public override void SetSpecialEvent(SpecialEventsVO specialEvent)
    {
        base.SetSpecialEvent(specialEvent);

        if (eventDescription != null)
        {
            eventDescription.gameObject.SetActive(false);
        }

        if (notifyMe != null)
        {
            notifyMe.text = Util.GetWord("notify_me", "Notify Me");
        }
        notifyButton.isOn = specialEvent.IsNotifyOn;

		// The month abbreviation goes through GetWord as both key and default, and the short date
		// format then combines it with the day, for example "Mar 7" with the default format.
		string startMonth = specialEvent.start_date.ToLocalTime().ToString("MMM");
		eventStartDate.text = string.Format(Util.GetWord("date_format_short", "{0} {1}"), Util.GetWord(startMonth, startMonth), specialEvent.start_date.ToLocalTime().Day);

		// Only the time of day is kept, placed on today's date; for example, a start at 14:30
		// local time shows "02:30 PM".
		DateTime startTime = DateTime.Today.Add(specialEvent.start_date.ToLocalTime().TimeOfDay);
		DateTime endTime;
		eventStartTime.text = startTime.ToString("hh:mm tt");

		if (specialEvent.all_day)
		{
			// All-day events show the following day's month and number, and the same
			// start time twice.
			DateTime endDay = specialEvent.start_date.AddDays(1).ToLocalTime();
			string endMonth = endDay.ToString("MMM");
			eventStartDate.text += " - " + string.Format(Util.GetWord("date_format_short", "{0} {1}"), Util.GetWord(endMonth, endMonth), endDay.Day);
			eventStartTime.text += " - " + startTime.ToString("hh:mm tt");
		}
		else
		{
			// The end time also drops its date, so an event ending on a later day still shows only
			// its clock time.
			endTime = DateTime.Today.Add(specialEvent.end_date.ToLocalTime().TimeOfDay);
			eventStartTime.text += " - " + endTime.ToString("hh:mm tt");
		}
    }
}
