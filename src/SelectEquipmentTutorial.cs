/*
 * Runs the select_equipment step inside the equipment dialog and holds back the dialog's select
 * button step until this step is done.
 */
using UnityEngine;

public class SelectEquipmentTutorial : SingleTutorialController {
	
	public static string TutorialKey = "select_equipment";
	
	protected override void Init() {
		SetSingleLessonKey(TutorialKey);

		base.Init ();

		// While this step is active, the button step is switched off and its lesson reset, so it
		// cannot run first.
		if (this.enabled) {
			LondonSelectEquipmentsDialog dialog = (lessonObject as LondonSelectEquipmentsDialog);
			dialog.GetComponent<SelectEquipmentClickSelectButtonTutorial>().enabled = false;
			ApiHandleService<TutorialService>.Instance.GetLessonManager(SelectEquipmentClickSelectButtonTutorial.TutorialKey).ResetLesson ();
		}
	}

	/// <summary>
	/// Hands over to the button step: it marks the previous step as finished, enables the button
	/// step and starts its timer.
	/// </summary>
	protected override void OnFinishLesson () {
		base.OnFinishLesson ();
		LondonSelectEquipmentsDialog dialog = (lessonObject as LondonSelectEquipmentsDialog);
		dialog.gameObject.GetComponent<SelectEquipmentClickSelectButtonTutorial> ().isPreviousTutorialFinished = true;
		dialog.gameObject.GetComponent<SelectEquipmentClickSelectButtonTutorial> ().enabled = true;
		dialog.gameObject.GetComponent<SelectEquipmentClickSelectButtonTutorial> ().UseTimer();
	}
}
