/*
 * Binds this component to the evolve_character lesson; UpgradeCharacterTutorial disables it and
 * later re-enables it.
 */
using UnityEngine;

public class EvolveButtonTutorial : SingleTutorialController {

	public static string TutorialKey = "evolve_character";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}
}
