/*
 * Drives a special-events dialog. On each TimeManager update it rewrites every event item's
 * remaining-time label and fires onRefreshDialog for any listed or scheduled event whose time has
 * run out. It also records notification opt-ins in the local "Notifications" file, schedules or
 * removes local notifications, clears the badge file, and retries loading a sprite in a coroutine.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class LondonSpecialEventsDialogController : MonoBehaviour
{
    public UnityEvent onRefreshDialog;

    /// <summary>
    /// These lists are filled from outside, and Update reads specialEvent.timeDiff from every
    /// entry.
    /// </summary>
    public List<EventItem> eventItemList = new List<EventItem>();
    public List<EventItemSchedule> eventItemScheduleList = new List<EventItemSchedule>();

    void Update()
    {
        if (TimeManager.Instance.IsUpdated())
        {
            for (int i = 0; i < eventItemList.Count; i++)
            {
                // Remaining seconds are truncated to an int, so 90.7 s becomes 90. SecToTime
                // formats the number and the localized "left" word is appended.
                eventItemList[i].evetTimeRemaining.text = TimeManager.Instance.SecToTime(GetTimeDifference(eventItemList[i].specialEvent.timeDiff), true) + " " + Util.GetWord("time_left", "left");
                // A refresh is requested once per expired item per update, so several expired items invoke
                // the listeners several times in one frame.
                if (eventItemList[i].specialEvent.timeDiff.TotalMilliseconds < 0)
                {
                    RefreshDialog();
                }
            }

            // Scheduled items only trigger refreshes; no label is updated for them here.
            for (int i = 0; i < eventItemScheduleList.Count; i++)
            {
                if (eventItemScheduleList[i].specialEvent.timeDiff.TotalMilliseconds < 0)
                {
                    RefreshDialog();
                }
            }
        }

    }

    private int GetTimeDifference(TimeSpan timeSpan)
    {
        // The cast truncates toward zero, so -0.5 s becomes 0. The label can then read zero while
        // the item, at -500 ms, already counts as expired and triggers a refresh.
        return (int)timeSpan.TotalSeconds;
    }

    public void RefreshDialog()
    {
        if (onRefreshDialog != null)
        {
            onRefreshDialog.Invoke();
        }
    }

    public void ClearNotificationBadges()
    {
        // If the service is absent, nothing happens.
        if (LocalDataService.Instance != null)
        {
            LocalDataService.Instance.DeleteFile("SpecialEventsBadge");
        }
    }

    public void SetNotifications()
    {
        if (LocalDataService.Instance != null)
        {
            // The file is deleted and rebuilt, so only upcoming events whose IsNotifyOn is set are
            // written back as true.
            LocalDataService.Instance.DeleteFile("Notifications");

            foreach (SpecialEventsVO specialVO in SpecialEventService.Instance.upcomingEvents)
            {
                if (specialVO.IsNotifyOn)
                {
                    LocalDataService.Instance.SetValueToFile(SpecialEventService.Instance.GetUniqueID(specialVO).ToString(), true, "Notifications", LocalFileMode.Update);
                }
            }
        }
    }

    public void SetNotification(bool isOn, SpecialEventsVO specialVO)
    {
        // The same unique id keys both the file entry and the scheduled notification, and the
        // model flag, the file and the notification list are all updated together.
        int uniqueId = SpecialEventService.Instance.GetUniqueID(specialVO);
        specialVO.IsNotifyOn = isOn;
        LocalDataService.Instance.SetValueToFile(uniqueId.ToString(), isOn, "Notifications", LocalFileMode.Update);

        if (isOn)
        {
            string msg = SpecialEventService.Instance.GetNotificationMessage(specialVO);
            // The notification is scheduled for the event's start_date, with the app's product
            // name as its title.
            LocalNotificationManager.Instance.AddToNotificationList(uniqueId, Application.productName, msg, specialVO.start_date);
        }
        else
        {
            LocalNotificationManager.Instance.RemoveFromNotificationList(uniqueId);
        }
    }

    public IEnumerator UpdateImage(Image item, string spriteName)
    {
        var tmp = item.sprite;
        // Polls every 2 seconds until the Image shows a sprite named spriteName or the Image is
        // gone. If the lookup returns null, the previous sprite is put back, so the image never
        // goes blank while waiting.
        while (item != null && item.sprite.name != spriteName)
        {
            item.sprite = SpriteManager.Instance.GetImage(spriteName);
            if (item.sprite == null)
            {
                item.sprite = tmp;
            }
            yield return new WaitForSeconds(2f);
        }

        yield return null;
    }
}
