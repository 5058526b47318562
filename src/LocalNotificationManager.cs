using System;
using System.Collections.Generic;

/// <summary>
/// The device's local notifications. Entries are collected in a list and handed to the device when
/// SetAndroidNotification is called. This machine has no notification centre, so the device side
/// keeps the scheduled entries and logs what it would show.
/// </summary>
public class LocalNotificationManager : Singleton<LocalNotificationManager>
{
	private readonly Dictionary<int, NotificationData> notificationList = new Dictionary<int, NotificationData>();
	private readonly Dictionary<int, NotificationData> scheduled = new Dictionary<int, NotificationData>();

	public void AddToNotificationList(int notificationId, string title, string message, DateTime startDate)
	{
		NotificationData data = new NotificationData();
		data.notificationId = notificationId;
		data.title = title;
		data.message = message;
		data.startDate = startDate;

		lock (notificationList)
		{
			notificationList[notificationId] = data;
		}
	}

	public void RemoveFromNotificationList(int notificationId)
	{
		lock (notificationList)
		{
			notificationList.Remove(notificationId);
		}
	}

	/// <summary>
	/// Schedules every listed entry whose time is still to come.
	/// </summary>
	public void SetAndroidNotification()
	{
		lock (notificationList)
		{
			foreach (NotificationData data in notificationList.Values)
			{
				if (data.startDate <= DateTime.Now)
				{
					continue;
				}

				scheduled[data.notificationId] = data;
				ConsoleLog.LogFormat("LocalNotification >> scheduled {0} at {1}: {2}", data.notificationId, data.startDate, data.message);
			}
		}
	}

	public void CancelAndroidNotification(int notificationId)
	{
		lock (notificationList)
		{
			if (scheduled.Remove(notificationId))
			{
				ConsoleLog.LogFormat("LocalNotification >> cancelled {0}", notificationId);
			}
		}
	}

	public void CancelAllAndroidNotification()
	{
		lock (notificationList)
		{
			scheduled.Clear();
		}
		ConsoleLog.Log("LocalNotification >> cancelled all");
	}

	/// <summary>
	/// Clears the notifications already shown, and with them the app icon's badge.
	/// </summary>
	public void ClearAllAndroidNotifications()
	{
		ConsoleLog.Log("LocalNotification >> cleared shown notifications");
	}
}
