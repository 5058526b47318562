/*
 * Runs the set_teammate lesson for the context menu and unblocks the screen after the base finish
 * completes.
 */
using UnityEngine;

public class SetTeammateContextMenu : SingleTutorialController {
	protected override void Init () {
		SetSingleLessonKey(SetTeammateWorldMapClickCharMenu.TutorialKey);

		base.Init();
	}

	protected override void OnFinishLesson () {
		base.OnFinishLesson ();
		ApiHandleService<TutorialService>.Instance.UnBlockScreen ();
	}
}
