/*
 * Queues on-screen messages and shows them one at a time on a single overlay text built in Awake.
 * ShowMessage adds to the queue and starts the display coroutine only when none is running. The
 * coroutine empties the queue, holding each message for messageDuration seconds, then hides it and
 * runs its callback. The showing flag keeps a second coroutine from starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short messages over everything else on screen, one after another, each for a few seconds.
/// </summary>
public class InGameNotificationManager : Singleton<InGameNotificationManager>
{
	public enum MessageColor
	{
		Red,
		Yellow,
		White
	}

	private class Message
	{
		public string text;
		public MessageColor color;
		public Action onHidden;
	}

	public float messageDuration = 2.5f;

	private readonly Queue<Message> messages = new Queue<Message>();
	private Text messageText;
	private bool showing;

	void Awake()
	{
		Canvas canvas = gameObject.GetComponent<Canvas>();
		if (canvas == null)
		{
			canvas = gameObject.AddComponent<Canvas>();
		}
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		// A high sorting order puts this overlay above canvases with lower orders.
		canvas.sortingOrder = 1000;

		GameObject label = new GameObject("NotificationMessage", typeof(RectTransform));
		label.transform.SetParent(transform, false);
		messageText = label.AddComponent<Text>();
		label.SetActive(false);
	}

	/// <summary>
	/// onHidden runs once the message has gone from the screen.
	/// </summary>
	public void ShowMessage(string message, MessageColor color, Action onHidden = null)
	{
		// Empty messages are dropped, so their onHidden callback never runs.
		if (string.IsNullOrEmpty(message))
		{
			return;
		}

		ConsoleLog.LogFormat("[Notification:{0}] {1}", color, message);

		Message entry = new Message();
		entry.text = message;
		entry.color = color;
		entry.onHidden = onHidden;
		messages.Enqueue(entry);

		if (!showing)
		{
			StartCoroutine(ShowMessages());
		}
	}

	private IEnumerator ShowMessages()
	{
		showing = true;
		while (messages.Count > 0)
		{
			Message entry = messages.Dequeue();
			messageText.text = entry.text;
			messageText.color = ToColor(entry.color);
			messageText.gameObject.SetActive(true);

			// Realtime waits keep counting while Time.timeScale is zero, such as during a pause.
			yield return new WaitForSecondsRealtime(messageDuration);

			messageText.gameObject.SetActive(false);
			if (entry.onHidden != null)
			{
				entry.onHidden();
			}
		}
		showing = false;
	}

	private static Color ToColor(MessageColor color)
	{
		switch (color)
		{
		case MessageColor.Red:
			return Color.red;
		case MessageColor.Yellow:
			return Color.yellow;
		default:
			return Color.white;
		}
	}
}
