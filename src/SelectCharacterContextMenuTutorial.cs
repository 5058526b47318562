/*
 * Binds this context menu component to the shared select_equipment lesson before base
 * initialization runs.
 */
using UnityEngine;

public class SelectCharacterContextMenuTutorial : SingleTutorialController {

	public static string TutorialKey = "select_equipment";
	
	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}
}
