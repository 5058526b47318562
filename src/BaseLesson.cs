using System;
using UnityEngine;

/// <summary>
/// One part of a tutorial lesson: its texts, the lessons that gate it or that it finishes, where its
/// dialog and arrow go, and the dialog that shows it. Subclasses build the dialog in ShowDialog.
/// </summary>
public class BaseLesson
{
	public enum LessonType
	{
		/// <summary>
		/// The lesson shows its own button that closes it.
		/// </summary>
		TutorialButton,
		/// <summary>
		/// The lesson is closed by using the real UI it points at.
		/// </summary>
		uiInteraction
	}

	public delegate void LessonEventHandler(string analyticKey);

	public event LessonEventHandler LessonStartEvent;
	public event LessonEventHandler LessonFinishEvent;

	public string name;
	public string title;
	public string description;
	public string okButtonTitle;
	public LessonType lessonType;
	public GameObject lessonModal;
	public InfinityDialogAbstractClass.DialogSize dialogSize = InfinityDialogAbstractClass.DialogSize.None;
	public LessonManager.DialogPosition dialogPosition = LessonManager.DialogPosition.Auto;
	public LessonManager.ArrowPosition arrowPosition = LessonManager.ArrowPosition.Auto;
	public LessonManager.ActiveButtonPosition activeButtonPosition = LessonManager.ActiveButtonPosition.Auto;
	public float startDelay;
	public string[] finishedLessonsAllowToStart;
	public string[] finishedLessonsDisallowToStart;
	public string[] finishLessons;
	public LessonManager.OnClose onClose;

	private string analyticEventName;

	public BaseLesson(string name, string title, string description, string okButtonTitle = "")
	{
		this.name = name;
		this.title = title;
		this.description = description;
		this.okButtonTitle = okButtonTitle;
		// Without a button of its own the lesson is closed through the real UI it points at.
		this.lessonType = string.IsNullOrEmpty(okButtonTitle) ? LessonType.uiInteraction : LessonType.TutorialButton;
	}

	public string AnalyticEventName
	{
		get { return analyticEventName; }
	}

	public void SetAnalyticEventName(string analyticEventName)
	{
		this.analyticEventName = analyticEventName;
	}

	public void SetFinishedLessonsAllowToStart(string lessons)
	{
		finishedLessonsAllowToStart = SplitLessons(lessons);
	}

	public void SetFinishedLessonsDisallowToStart(string lessons)
	{
		finishedLessonsDisallowToStart = SplitLessons(lessons);
	}

	public void SetFinishLessons(string lessons)
	{
		finishLessons = SplitLessons(lessons);
	}

	/// <summary>
	/// Names are matched without case, so the CMS may send "bottom" for Bottom. An unknown name
	/// keeps the current position.
	/// </summary>
	public void SetDialogPosition(string position)
	{
		TryParse(position, ref dialogPosition);
	}

	/// <summary>
	/// Accepts the short side names the CMS sends ("bottom") as well as the full ones
	/// ("BottomOfButton").
	/// </summary>
	public void SetArrowPosition(string position)
	{
		if (!TryParse(position, ref arrowPosition) && !string.IsNullOrEmpty(position))
		{
			TryParse(position.Trim() + "OfButton", ref arrowPosition);
		}
	}

	public void SetDialogSize(string size)
	{
		TryParse(size, ref dialogSize);
	}

	public void SetDialogSize(InfinityDialogAbstractClass.DialogSize size)
	{
		dialogSize = size;
	}

	public void LessonStart()
	{
		if (LessonStartEvent != null)
		{
			LessonStartEvent(analyticEventName);
		}
	}

	public void LessonPartFinish()
	{
		if (LessonFinishEvent != null)
		{
			LessonFinishEvent(analyticEventName);
		}
	}

	public void Show()
	{
		ShowDialog();
	}

	/// <summary>
	/// The base lesson has no dialog of its own: it logs its text and leaves lessonModal empty.
	/// </summary>
	protected virtual void ShowDialog()
	{
		ConsoleLog.Log("[tutorial] " + name + ": " + title + " - " + description);
	}

	public virtual void DestroyDialog()
	{
		if (lessonModal != null)
		{
			UnityEngine.Object.Destroy(lessonModal);
			lessonModal = null;
		}
	}

	static string[] SplitLessons(string lessons)
	{
		if (string.IsNullOrEmpty(lessons))
		{
			return new string[0];
		}

		string[] result = lessons.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = result[i].Trim();
		}
		return result;
	}

	static bool TryParse<T>(string value, ref T result) where T : struct
	{
		T parsed;
		if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), true, out parsed) && Enum.IsDefined(typeof(T), parsed))
		{
			result = parsed;
			return true;
		}
		return false;
	}
}
