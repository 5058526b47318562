/*
 * Refreshes the "come back and play" reminders. It removes every reminder id from day 1 up to the
 * configured maximum, then queues one reminder for each configured day, counted from now. The
 * reminders go to the OS when the app is next paused.
 */
using System;
using System.Collections;
using CielaSpike;

public class PlayReminderNotificationService
{
    /// <summary>
    /// 60 × 60 × 24 = 86400 seconds.
    /// </summary>
    public const int oneDayInSeconds = 60 * 60 * 24;

    public IEnumerator Init()
    {
        // Config is read before the jump to the Unity thread.
        int maxPossibleDays = GameConfig.Instance.MaxPossiblePlayReminderDays;
        int[] remindingDays = GameConfig.Instance.PlayReminderDays;

        yield return Ninja.JumpToUnity;

        // Removing all possible ids first is needed because AddNotification ignores ids already
        // present, so without this an old date would stay in place.
        for (int dayCount = 1; dayCount <= maxPossibleDays; dayCount++)
        {
            // The same string is the source of the id and the localization key, so day 3 always
            // maps to the same id and text.
            string reminderId = "localnoti_reminder_" + dayCount;
            int notificationId = reminderId.GetHashCode();

            Singleton<LondonLocalNotificationManager>.Instance.RemoveNotification(notificationId);
        }

        foreach (int dayCount in remindingDays)
        {
            string reminderId = "localnoti_reminder_" + dayCount;
            int notificationId = reminderId.GetHashCode();

            string message = Util.GetWord(reminderId, "Let's play Blades of Revenge");

            // For day 3: 3 × 86400 = 259200 seconds, so the reminder is set for three days from
            // now.
            int totalSeconds = dayCount * oneDayInSeconds;
            DateTime notificationDate = DateTime.Now.AddSeconds(totalSeconds);

            Singleton<LondonLocalNotificationManager>.Instance.AddNotification(notificationId, UnityEngine.Application.productName, message, notificationDate);
        }
    }
}
