/*
 * Runs the character_upgrade lesson. Its order is the tutorialIndex set in the inspector, or -1
 * when it is not set.
 */
using UnityEngine;

public class UpgradeCharacterMainTutorial : SingleTutorialController {

	public static string TutorialKey = "character_upgrade";
	public int tutorialIndex = -1;
	public override int GetTutorialOrder()
	{
		return this.tutorialIndex;
	}

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		base.Init();
	}
}
