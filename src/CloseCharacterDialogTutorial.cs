/*
 * Runs the select_equipment_close_dialog lesson, and after the base finish asks the UI controller
 * to play the next tutorial conversation and then show the world map UI.
 */
using UnityEngine;

public class CloseCharacterDialogTutorial : SingleTutorialController {

	public static string TutorialKey = "select_equipment_close_dialog";

	protected override void Init() {
		SetSingleLessonKey(TutorialKey);

		base.Init();
	}

	protected override void OnFinishLesson () {
		base.OnFinishLesson ();
		UIController.Instance.StartShowUI ();
	}
}
