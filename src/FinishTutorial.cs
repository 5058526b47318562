/*
 * Runs the last lesson: it builds its lesson object, initializes, and then marks the object ready.
 * On finish it reports completion to analytics, unblocks the screen and finishes the current
 * lesson.
 */
using UnityEngine;

public class FinishTutorial : SingleTutorialController {

	public static string TutorialKey = "finish_tutorial";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		TutorialUIComponent component = CreateLessonObject();

		base.Init();

		component.ReadyForTutorial ();
	}

	/// <summary>
	/// Does not call the base finish; the lessons are finished directly through the tutorial
	/// service instead.
	/// </summary>
	protected override void OnFinishLesson () {
		Singleton<AnalyticsEventReporter>.Instance.TutorialCompleted ();
		ApiHandleService<TutorialService>.Instance.UnBlockScreen ();
		ApiHandleService<TutorialService>.Instance.FinishLessons(ApiHandleService<TutorialService>.Instance.GetCurrentLesson(TutorialKey, -1));
	}
}
