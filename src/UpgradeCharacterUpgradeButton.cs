/*
 * Binds this component to the character_upgrade_upgrade lesson before base initialization runs.
 */
using UnityEngine;

public class UpgradeCharacterUpgradeButton : SingleTutorialController {

	public static string TutorialKey = "character_upgrade_upgrade";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		base.Init();
	}
}
