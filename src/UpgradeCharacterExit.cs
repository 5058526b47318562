/*
 * Runs the character_upgrade_exit lesson, and after it ends lets the UI controller start the next
 * tutorial conversation.
 */
using UnityEngine;

public class UpgradeCharacterExit : SingleTutorialController {
	
	public static string TutorialKey = "character_upgrade_exit";
	
	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}

	protected override void OnFinishLesson ()
	{
		base.OnFinishLesson ();
		UIController.Instance.StartShowUI ();
	}
}
