/*
 * List entry for one special event. SetSpecialEvent stores the event and fills the title and
 * description when the prefab has those labels. It then marks the event seen and writes that flag
 * to the "SpecialEventsBadge" local file under the event's badge ID, so the flag persists.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventItem : SimpleDialogButton 
{
    public SpecialEventsVO specialEvent { get; protected set; }
    public Text eventTitle;
    public Text eventDescription;
    public Text evetTimeRemaining;
    public Image eventBackground;
    [System.Obsolete()]
    public Image eventImage;
    public Button eventButton;
    public GameObject newBadge;
    public Text newText;
    public LobbyCountItem lobbyCount;

	public static EventItem CreateObject(GameObject parent)
	{
		// CreateButton reads the static prefabName, so the name must be set just before the call;
		// subclasses share the same field.
		prefabName = "DarkEventItem";
		return CreateButton<EventItem>(parent);
	}

	/// <summary>
	/// Builds the event item from the given prefab name.
	/// </summary>
	public static EventItem CreateObject(string prefabName, GameObject parent)
	{
		EventItem.prefabName = prefabName;
		return CreateButton<EventItem>(parent);
	}

	/// <summary>
	/// Virtual so that EventItemSchedule can add its schedule fields after this base fill-in.
	/// </summary>
	public virtual void SetSpecialEvent(SpecialEventsVO specialEvent)
    {
        this.specialEvent = specialEvent;
		
		// The null checks let prefabs without a title or description label reuse this method.
		if (eventTitle != null)
        {
            eventTitle.text = specialEvent.EventName;
        }

        if (eventDescription != null)
        {
            eventDescription.text = specialEvent.EventDescription;
        }
		specialEvent.hasBeenSeen = true;
		
		Singleton<LocalDataService>.Instance.SetValueToFile(Singleton<SpecialEventService>.Instance.GetBadgeID(specialEvent).ToString(), specialEvent.hasBeenSeen, "SpecialEventsBadge", LocalFileMode.Update);
    }
}
