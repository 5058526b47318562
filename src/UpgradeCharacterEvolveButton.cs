/*
 * Binds this component to the character_evolve lesson before base initialization runs.
 */
using UnityEngine;

public class UpgradeCharacterEvolveButton : SingleTutorialController {

	public static string TutorialKey = "character_evolve";
	
	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}
}
