/*
 * Binds this component to the select_equipment lesson and exposes that key publicly for other
 * controllers.
 */
using UnityEngine;

public class ClickEquipmentSlotTutorial : SingleTutorialController {

	public static string TutorialKey = "select_equipment";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}
}
