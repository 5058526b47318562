/*
 * Schedules local notifications for upcoming special events, at most one per event. For each event
 * it scans the levels in order and uses the first level with a localnotif_key whose localized word
 * is non-empty. The notification uses the event's unique ID, the product name as title and the
 * event start date. The break after scheduling ends the level scan for that event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;

public class SpecialEventLocalNotificationService
{
    public IEnumerator Init()
    {
        yield return null;

        List<SpecialEventsVO> upcomingEvents = SpecialEventService.Instance.upcomingEvents;

        foreach (SpecialEventsVO eventData in upcomingEvents)
        {
            foreach (SpecialDataVO difficultLevelData in eventData.LevelData)
            {
                LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(difficultLevelData.level_id);

                if (level != null && string.IsNullOrEmpty(level.localnotif_key) == false)
                {
                    int notificationID = (int)SpecialEventService.Instance.GetUniqueID(eventData);

                    string message = Util.GetWord(level.localnotif_key, string.Empty);

                    if(string.IsNullOrEmpty(message) == false)
                    {
                        // Thread Ninja switches to Unity's main thread for the notification call
                        // and returns to the previous context afterwards.
                        yield return Ninja.JumpToUnity;

                        LondonLocalNotificationManager.Instance.AddNotification(notificationID, Application.productName, message, eventData.start_date);

                        yield return Ninja.JumpBack;

                        break;
                    }
                }
            }
        }
    }
}
