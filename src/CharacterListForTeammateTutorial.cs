/*
 * Binds this component to the play_game lesson, setting the key before base initialization runs.
 */
using UnityEngine;

public class CharacterListForTeammateTutorial : SingleTutorialController {
	protected override void Init() {
		SetSingleLessonKey(PlayFirstLevelTutorial.TutorialKey);
		
		base.Init();
	}
}
