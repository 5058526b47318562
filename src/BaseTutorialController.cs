using System;
using UnityEngine;

/// <summary>
/// Base of the tutorial components. Init runs when the component starts (after whoever added it
/// has set it up); a subclass then sets a timeout and calls UseTimer once its UI is ready, and the
/// lesson is shown when the timeout has passed while the component is enabled.
/// </summary>
public class BaseTutorialController : MonoBehaviour
{
	private float timeout;
	private float timeLeft;
	private bool isTimerRunning;
	private bool isLessonShown;

	public bool IsTimerRunning
	{
		get { return isTimerRunning; }
	}

	public bool IsLessonShown
	{
		get { return isLessonShown; }
	}

	protected virtual void Awake()
	{
		isTimerRunning = false;
	}

	void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
		isTimerRunning = false;
		isLessonShown = false;
		timeout = 0f;
	}

	public void SetTimeout(float timeout)
	{
		this.timeout = Mathf.Max(0f, timeout);
	}

	/// <summary>
	/// Starts the countdown to the lesson; it also serves as the handler of a UI component's
	/// ready event. A countdown already running is not restarted.
	/// </summary>
	public void UseTimer(object sender = null, EventArgs args = null)
	{
		if (isTimerRunning)
		{
			return;
		}

		timeLeft = timeout;
		isTimerRunning = true;
	}

	void Update()
	{
		if (!isTimerRunning)
		{
			return;
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			ShowTutorialLesson();
		}
	}

	protected virtual void ShowTutorialLesson()
	{
		isTimerRunning = false;
		isLessonShown = true;
	}
}
