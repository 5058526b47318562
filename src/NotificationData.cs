using System;

/// <summary>
/// One local notification: what it says and when it shows.
/// </summary>
public class NotificationData
{
	public int notificationId;
	public string title;
	public string message;
	public DateTime startDate;
}
