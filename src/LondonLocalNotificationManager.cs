/*
 * Keeps one set of local notifications that are queued while the app runs and handed to the
 * platform scheduler only when the app goes to the background. Init and every resume first cancel
 * what was scheduled before, so that a stale reminder never fires after the user has come back.
 * The stamina reminder is worked out fresh on each pause from the player's full-stamina time.
 * Other reminders are stored in the notifications dictionary by the reminder services through
 * AddNotification and RemoveNotification, then scheduled together by SetNotifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;
using UnityEngine;

public class LondonLocalNotificationManager : Singleton<LondonLocalNotificationManager>
{
	private int staminaNotificationID = "StaminaNotif".GetHashCode();                   // the id is static that later we can find the scheduled task and cancel it if user open app  before energy is refilled

    /// <summary>
    /// Its Init is started as a background coroutine from Init below; it must finish adding its
    /// entries before the app is paused for them to be scheduled.
    /// </summary>
    private SpecialEventLocalNotificationService specialEventService = new SpecialEventLocalNotificationService();

    private PlayReminderNotificationService playReminderService = new PlayReminderNotificationService();

    /// <summary>
    /// Pending non-stamina reminders keyed by notification id; they stay here across pauses, so
    /// each pause reschedules the same set.
    /// </summary>
    private Dictionary<int, NotificationData> notifications = new Dictionary<int, NotificationData>(); 

    public IEnumerator Init()
	{
        // Moves the rest of the coroutine onto the Unity main thread, because the cancel calls
        // below use Unity singletons.
        yield return Ninja.JumpToUnity;

        CancelStaminaNotification();    // we only allow one stamina notification, if before, we already fired one notification due to this feature, need to cancel & reschedule to refiresh the time it needed to be scheduled.
        // The dictionary is empty on first launch, so this only does work if Init runs again after
        // reminders were added.
        CancelNotifications();
        Singleton<LocalNotificationManager>.Instance.ClearAllAndroidNotifications();

        // The services run one after the other, since each yield waits for the started coroutine
        // to end.
        yield return this.StartCoroutineAsync(specialEventService.Init());
        yield return this.StartCoroutineAsync(playReminderService.Init());
    }

    // here spawn local notification
    void OnApplicationPause(bool paused)
    {
        // paused is false when the app returns to the foreground and true when it goes to the
        // background.
        if (!paused)
        {	// this is to clear the badge number of this app icon after the user receives it
            CancelStaminaNotification();
            CancelNotifications();
            Singleton<LocalNotificationManager>.Instance.ClearAllAndroidNotifications();
        }
        else
        {
            // Scheduling happens only on pause, so reminders added while the app is in front are
            // not in the OS queue until the next pause.
            SetStaminaNotification();
            SetNotifications();
        }
    }	

    private void SetStaminaNotification()
	{
        if (ApiHandleService<PlayerService>.Instance.player == null)
        {
            return;
        }

        // DateTime.MinValue means no full-stamina time is known, and nothing is scheduled.
        DateTime fewMinutesDateTime = ApiHandleService<PlayerService>.Instance.player.user.FullStaminaDateTime;       
        if (fewMinutesDateTime == DateTime.MinValue)
        {
            return;
        }
        // The delay is measured against game time rather than the device clock. For example,
        // stamina full at 12:30 and game time 12:00 gives 1800 seconds, so the reminder is set for
        // 12:30.
        TimeSpan ts = fewMinutesDateTime - Singleton<TimeManager>.Instance.GetGameTime();

        if (!ApiHandleService<PlayerService>.Instance.player.user.IsStaminaFull
		   && ts.TotalSeconds > 0)
		{          
			Singleton<LocalNotificationManager>.Instance.AddToNotificationList(staminaNotificationID, Application.productName, Util.GetWord("energy_is_refilled", "Energy is refilled"), fewMinutesDateTime);        // schedule local notification 			
			Singleton<LocalNotificationManager>.Instance.SetAndroidNotification();	
		}
	}

    private void CancelStaminaNotification()
	{
        Singleton<LocalNotificationManager>.Instance.CancelAndroidNotification(staminaNotificationID);
        Singleton<LocalNotificationManager>.Instance.RemoveFromNotificationList(staminaNotificationID);
    }

    /// <summary>
    /// The first entry for an id wins: a later call with the same id is ignored, even if its date
    /// differs, so callers must RemoveNotification first to change a date.
    /// </summary>
    public void AddNotification(int notificationId, string title, string message, DateTime startDate)
    {
        if (notifications.ContainsKey(notificationId))
        {
            return;
        }

        NotificationData notiData = new NotificationData();
        notiData.notificationId = notificationId;
        notiData.title = title;
        notiData.message = message;
        notiData.startDate = startDate;

        notifications.Add(notiData.notificationId, notiData);
    }

    /// <summary>
    /// The platform cancel runs even when the id is not in the dictionary, so this also clears a
    /// reminder scheduled during an earlier session.
    /// </summary>
    public void RemoveNotification(int notificationId)
    {
        if (notifications.ContainsKey(notificationId))
        {
            notifications.Remove(notificationId);
        }
        Singleton<LocalNotificationManager>.Instance.CancelAndroidNotification(notificationId);
        Singleton<LocalNotificationManager>.Instance.RemoveFromNotificationList(notificationId);
    }

    private void SetNotifications()
    {
        foreach (NotificationData notiData in notifications.Values)
        {
            // Dates are changed to local time and compared with the device clock, and past dates
            // are skipped. Unlike the stamina reminder, game time is not used here.
            TimeSpan ts = notiData.startDate.ToLocalTime() - DateTime.Now;
            if (ts.TotalSeconds > 0)
            {
                Singleton<LocalNotificationManager>.Instance.AddToNotificationList(notiData.notificationId, Application.productName, notiData.message, notiData.startDate);        // schedule local notification 			
                Singleton<LocalNotificationManager>.Instance.SetAndroidNotification();
            }
        }
    }

    /// <summary>
    /// The entries stay in the dictionary, so the next pause schedules them again.
    /// </summary>
    private void CancelNotifications()
    {
        foreach (NotificationData notiData in notifications.Values)
        {
            Singleton<LocalNotificationManager>.Instance.CancelAndroidNotification(notiData.notificationId);
            Singleton<LocalNotificationManager>.Instance.RemoveFromNotificationList(notiData.notificationId);
        }
    }
}
