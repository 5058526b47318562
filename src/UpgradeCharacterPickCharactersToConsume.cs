/*
 * Runs the pick-to-consume part of the upgrade-button lesson at order 1. It repeats the part until
 * enough characters are selected in the upgrade dialog.
 */
using UnityEngine;

public class UpgradeCharacterPickCharactersToConsume : SingleTutorialController {
	public static string TutorialKey;
	
	public override int GetTutorialOrder()
	{
		return 1;
	}

	LondonUpgradeCharacterDialog upgradeDialog;

	protected override void Init () {
		SetSingleLessonKey(UpgradeCharacterUpgradeButton.TutorialKey);
		
		base.Init();

		upgradeDialog = (lessonObject as LondonUpgradeCharacterDialog);
	}

	/// <summary>
	/// With fewer than six picked, the part is reset and shown again. At six or more, it finishes
	/// and shows the upgrade button part with OnFinishLesson as the callback.
	/// </summary>
	public void RaiseFinishTutorial(object sender, System.EventArgs args) {
		
		if (upgradeDialog.GetSelectedItems().Count < 6) {
			lessonManager.ResetLesson(GetTutorialOrder ());
			
			OnShowLesson();
		} else {
			base.OnFinishLesson ();
			lessonManager.Show(UpgradeCharacterUpgradeButton.TutorialKey, null, OnFinishLesson);
		}
	}
	
	/// <summary>
	/// With fewer than four picked, for example three, the part is reset and the dialog's
	/// MoveToCharacter is called; with four or more, the part finishes.
	/// </summary>
	protected override void OnFinishLesson () {
		if (upgradeDialog.GetSelectedItems().Count < 4) {
			lessonManager.ResetLesson(GetTutorialOrder ());
			upgradeDialog.MoveToCharacter ();
		} else {
			base.OnFinishLesson ();
			
			// Once the upgrade button's part has finished the lesson, no part is left to show.
			if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(UpgradeCharacterUpgradeButton.TutorialKey)) {
				ShowTutorialLesson ();
			}
		}

	}
}
