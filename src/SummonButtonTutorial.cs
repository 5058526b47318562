/*
 * Starts the gacha lesson from the summon button. Its key is copied once, when the class is
 * initialized, from PlayGachaTutorial's config-backed property.
 */
using UnityEngine;

public class SummonButtonTutorial : SingleTutorialController {

	public static string TutorialKey = PlayGachaTutorial.TutorialKey;
	public GameObject selectSummonButton;

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		TutorialUIComponent component = CreateLessonObject (selectSummonButton);
		base.Init();

		component.ReadyForTutorial();
	}
}
