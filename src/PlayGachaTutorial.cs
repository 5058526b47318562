/*
 * Binds this component to the gacha lesson, whose key is read from the game configuration on every
 * access.
 */
using UnityEngine;

public class PlayGachaTutorial : SingleTutorialController {

	public static string TutorialKey { get { return GameConfig.Instance.TutorialGachaEvent; } }

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		base.Init ();
	}
}
