/*
 * Starts the set_teammate lesson from the world map. It wraps the characters button as the lesson
 * object before base initialization, then marks that object ready.
 */
using UnityEngine;

public class SetTeammateWorldMapClickCharMenu : SingleTutorialController {
	
	public static string TutorialKey = "set_teammate";
	
	public GameObject selectCharactersButton;
	
	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		TutorialUIComponent component = CreateLessonObject (selectCharactersButton);
		base.Init();
		
		component.ReadyForTutorial();
	}
}
