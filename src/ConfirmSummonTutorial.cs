/*
 * Binds this component to the gacha lesson, whose key comes from the game configuration.
 */
using UnityEngine;

public class ConfirmSummonTutorial : SingleTutorialController {

	protected override void Init () {
		SetSingleLessonKey(PlayGachaTutorial.TutorialKey);
		base.Init ();
	}
}
