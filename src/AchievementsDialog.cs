/*
 * Dialog that lists every visible achievement as an AchievementEntry row and handles claims from
 * those rows. The list is rebuilt each time the dialog is shown. A claim opens a loader and asks
 * the achievement to claim its reward; on either completion path the loader closes and the row is
 * refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsDialog : InfinityVerticalList
{
    private List<AchievementVO> achievements;

    public static AchievementsDialog Init(MainDialogsSet ds)
	{
        return InfinityDialogAbstractClass.Init<AchievementsDialog>("LondonSimpleDarkDialog", ds, "DarkAchievementDialog");
	}

	public override void InitializeDialog()
	{
		disableQuestionButton = true;
        disableYCNButtonsContainer = true;
		base.InitializeDialog();
        SetOnShowingAction(CreateAchievementList);

		title.text = Util.GetWord("achievements_title", "Achievements");
	}

	private void CreateAchievementList()
	{
        achievements = ApiHandleService<AchievementService>.Instance.VisibleAchievements;

		EraseList(list.transform);

		foreach (AchievementVO achievement in achievements)
		{
			AchievementEntry achievementEntry = AchievementEntry.Init(this.list.transform);
			achievementEntry.SetupInfo(achievement);
			achievementEntry.ClaimButtonClick += ClaimAchievement; 
		}
	}

	void ClaimAchievement(AchievementEntry entry)
	{
		OpenLoadingDialog("LondonLoader");
		// Both callbacks refresh the row through SetupInfo, which resets the claim button that was
		// disabled on click; the second callback also shows the service's current error message in
		// red.
		entry.Achievement.ClaimReward (new Action[] {
			() => {
				CloseLoadingDialog();
				entry.SetupInfo(entry.Achievement);
			},
			() => {
				CloseLoadingDialog();
				entry.SetupInfo(entry.Achievement);
				Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<AchievementService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
			}
		});
	}
}
