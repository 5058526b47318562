/*
 * Fills a chat cell's sent-time label with a relative age, measured against the game clock from
 * TimeManager. Both setup overloads turn their message's time into a DateTime and share
 * GetTimeText, and subclasses override them to also fill the message text. The scroll index is
 * kept for ILoopScrollable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntryUI : MonoBehaviour, ILoopScrollable
{
	public Text messageText;
	public Text timeSentText;

	private int scrollIndex;
	public int ScrollIndex => scrollIndex;
	public void ScrollCellIndex(int idx) => scrollIndex = idx;

	public virtual void SetupChatEntry(ChatMessageVO chatMessage)
	{
		timeSentText.text = GetTimeText(chatMessage.sent_datetime);
	}

	public virtual void SetupChatEntry(ChatMessageObject chatMessage)
	{

		// The raw field t is converted to a double and passed to TimeManager, which returns the
		// DateTime.
		timeSentText.text = GetTimeText(Singleton<TimeManager>.Instance.GetDateTimeFromTimestamp(System.Convert.ToDouble(chatMessage.t)));

	}

	protected string GetTimeText(System.DateTime time)
	{
		System.DateTime gametime = Singleton<TimeManager>.Instance.GetGameTime();
		System.TimeSpan timeElapsed = gametime - time;

		int timeElapsedMinutes = (int)Mathf.Floor((float)timeElapsed.TotalMinutes);
		// Zero or negative minutes show the just-now text, and so does a send time later than the
		// game clock.
		if (timeElapsedMinutes <= 0)
		{
			return Util.GetWord("time_text_seconds", "just now");
		}
		int timeElapsedHours = (int)Mathf.Floor((float)timeElapsed.TotalHours);
		if (timeElapsedHours <= 0)
		{
			return string.Format(Util.GetWord("time_text_minutes ", "{0}m ago"), timeElapsedMinutes);
		}
		int timeElapsedDays = (int)Mathf.Floor((float)timeElapsed.TotalDays);
		if (timeElapsedDays <= 0)
		{
			// For example, 2 hours 5 minutes elapsed gives hours 2 and a Minutes part of 5, so the
			// text reads "2h 5m ago".
			return string.Format(Util.GetWord("time_text_hours ", "{0}h {1}m ago"), timeElapsedHours, timeElapsed.Minutes);
		}
		// From one day up, the Hours part is shown, so 1 day 3 hours reads "1d 3h ago".
		return string.Format(Util.GetWord("time_text_days ", "{0}d {1}h ago"), timeElapsedDays, timeElapsed.Hours);
	}
}
