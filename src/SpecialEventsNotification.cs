using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World map badge (tagged SpecialEventsBadge) counting the running special events the player has
/// not opened yet.
/// </summary>
public class SpecialEventsNotification : MonoBehaviour
{
    public GameObject badge;
    public Text badgeCount;

    void Start()
    {
        RefreshBadge();
    }

    public void RefreshBadge()
    {
        int unseen = 0;
        foreach (SpecialEventsVO specialEvent in Singleton<SpecialEventService>.Instance.availableEvents)
        {
            if (!specialEvent.hasBeenSeen)
            {
                unseen++;
            }
        }
        badge.SetActive(unseen > 0);
        if (badgeCount != null)
        {
            badgeCount.text = unseen.ToString();
        }
    }
}
