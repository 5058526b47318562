/*
 * Starts the select_equipment lesson from the world map. It wraps the characters button as the
 * lesson object before base initialization, then marks it ready.
 */
using UnityEngine;

public class WorldMapSelectCharacterTutorial : SingleTutorialController {

	public static string TutorialKey = "select_equipment";

	public GameObject selectCharactersButton;

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);

		TutorialUIComponent component = CreateLessonObject (selectCharactersButton);
		base.Init();

		component.ReadyForTutorial();
	}
}
