/*
 * Starts the character_upgrade lesson from the world map. It wraps the characters button as the
 * lesson object before base initialization, then marks it ready.
 */
using UnityEngine;

public class UpgradeCharacter0TutorialWorldMap : SingleTutorialController {

	public GameObject selectCharactersButton;
	
	protected override void Init () {
		SetSingleLessonKey(UpgradeCharacterMainTutorial.TutorialKey);

		TutorialUIComponent component = CreateLessonObject (selectCharactersButton);
		base.Init();
		
		component.ReadyForTutorial();
	}
}
