/*
 * Runs the select_equipment_button lesson, which ends only when its lesson UI raises its finish
 * event, not through the finish override.
 */
using UnityEngine;

public class SelectEquipmentClickSelectButtonTutorial : SingleTutorialController {
	
	public static string TutorialKey = "select_equipment_button";
	
	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();

		// SelectEquipmentTutorial disables this component while its own step runs, so no listener
		// is attached then.
		if (! this.enabled) {
			return;
		}

		ITutorialUIWithListenerOfFinishEvent tutorialUI = this.lessonObject as ITutorialUIWithListenerOfFinishEvent;
		if (tutorialUI != null) {
			tutorialUI.OnFinishTutorial += RaiseFinishTutorial;
		}

	}

	private void RaiseFinishTutorial(object sender, System.EventArgs args) {
		base.OnFinishLesson ();
	}

	public bool isPreviousTutorialFinished = false;
	
	/// <summary>
	/// Left empty, so the lesson can only finish through RaiseFinishTutorial.
	/// </summary>
	protected override void OnFinishLesson ()
	{
	}
}
