/*
 * Holds the play_game key, which the world map, helper and play button steps share.
 */
using UnityEngine;

public class PlayFirstLevelTutorial : SingleTutorialController {

	public static string TutorialKey = "play_game";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}
}
