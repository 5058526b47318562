/*
 * Runs the upgrade_character lesson in the character dialog. It repeats the lesson while the
 * character can still be upgraded, then hands over to the evolve button step.
 */
using UnityEngine;

public class UpgradeCharacterTutorial : SingleTutorialController {
		
	public static string TutorialKey = "upgrade_character";

	public LondonCharacterDialog characterDialog;

	protected override void Init() {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();


		// When active, it listens for the lesson UI's finish and holds back the evolve step by
		// disabling it and resetting its lesson.
		if (this.enabled) {

			ITutorialUIWithListenerOfFinishEvent tutorialUI = this.lessonObject as ITutorialUIWithListenerOfFinishEvent;
			if (tutorialUI != null) {
				tutorialUI.OnFinishTutorial += RaiseFinishTutorial;
			}

			characterDialog = (lessonObject as LondonCharacterDialog);
			characterDialog.GetComponent<EvolveButtonTutorial>().enabled = false;
			ApiHandleService<TutorialService>.Instance.GetLessonManager(EvolveButtonTutorial.TutorialKey).ResetLesson ();

		}
	}

	/// <summary>
	/// If canUpgrade is true, the lesson restarts; otherwise it finishes, and the evolve step is
	/// enabled and its timer started.
	/// </summary>
	private void RaiseFinishTutorial(object sender, System.EventArgs args) {
		if (characterDialog.canUpgrade) {
			lessonManager.ResetLesson();

			OnShowLesson();
		}else {
			base.OnFinishLesson();
			GetComponent<EvolveButtonTutorial>().enabled = true;
			GetComponent<EvolveButtonTutorial>().UseTimer();
		}
	}
	
	/// <summary>
	/// Left empty, so the lesson can only end through RaiseFinishTutorial.
	/// </summary>
	protected override void OnFinishLesson() {
	}
}
