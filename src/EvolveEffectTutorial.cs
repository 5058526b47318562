/*
 * Runs the finish_evolve_tutorial lesson. When the lesson ends, it closes the character dialogs,
 * and once that dialog is destroyed it re-enables the world map tutorial controllers.
 */
using UnityEngine;

public class EvolveEffectTutorial : SingleTutorialController {
	
	public static string TutorialKey = "finish_evolve_tutorial";

	protected override void Init () {
		SetSingleLessonKey(TutorialKey);
		
		base.Init();
	}

	void RunNextTutorial () {
		GameObject.FindGameObjectWithTag ("UIManager").GetComponent<UIManager> ().uiTutorialManager.RunTutorials ();
	}

	protected override void OnFinishLesson () {
		base.OnFinishLesson ();
		LondonCharacterDialog dialog = (LondonCharacterDialog) lessonObject;
		// The destroy action is registered before the close starts, so it is in place when the
		// dialog goes away.
		dialog.SetOnDestroyAction(RunNextTutorial);
		dialog.CloseAllDialogs ();
	}
}
