using System;
using UnityEngine;

/// <summary>
/// Base of the tutorial components. Init runs when the component starts (after whoever added it
/// has set it up), and again each time it is enabled; a subclass then sets
/// a timeout and calls UseTimer once its UI is ready, and the lesson is shown when the timeout has
/// passed while the component is enabled.
/// </summary>
public class BaseTutorialController : MonoBehaviour
{
	private float timeout;
	private float timeLeft;
	private bool isTimerRunning;
	private bool isLessonShown;
	private bool initialized;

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

	/// <summary>
	/// Enabled again (its dialog shown again), the component looks afresh for its lesson. A component
	/// added to an inactive object (a menu that is shown later) wakes with the object, and whoever
	/// shows it may tell its lesson object that it is ready right then, before Start.
	/// </summary>
	void OnEnable()
	{
		SingleTutorialController single = this as SingleTutorialController;
		if (initialized || (single != null && single.lessonObject != null))
		{
			initialized = true;
			Init();
		}
	}

	void Start()
	{
		if (!initialized)
		{
			initialized = true;
			Init();
		}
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
