/*
 * Lists top-up milestones from CMS data and shows the player's accumulated gift points against the
 * highest milestone. It also shows a countdown to the start of next month. The list is built when
 * the dialog is shown, with each entry keyed by milestone id so that claim results can refresh it.
 * Claiming an entry calls the milestone service, then reloads the milestone status and the inbox.
 * The status result updates the point gauge and every entry listed as claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopupMilestoneDialog : InfinityVerticalList {
	public Text listTitleText;
	public Text expiresText;
	public Text rewardPointCaptionText;
	public Text rewardPointCountText;
	public Image rewardPointCountGage;

	Dictionary<string, TopupMilestoneEntry> entries = new Dictionary<string, TopupMilestoneEntry>();
	int mostGiftPoints;
	DateTime nextMonthDate;

	public static TopupMilestoneDialog Init(MainDialogsSet ds)
	{
		return Init<TopupMilestoneDialog>("LondonSimpleDarkDialog", ds, "DarkTopupMilestoneDialog");
	}

	public override void InitializeDialog() {
		base.InitializeDialog();

		SetOnShowingAction(CreateTopupMilestoneList);
		title.text = Util.GetWord("topup_milestone_title", "Redeem Point");
		rewardPointCaptionText.text = Util.GetWord("topup_milestone_description", "Accumulated gift points to get final reward");

		var now = TimeManager.Instance.GetGameTime();
		// Midnight on the first day of the month after the current game time. AddMonths rolls
		// December into January of the next year.
		nextMonthDate = new DateTime(now.Year, now.Month, 1).AddMonths(1);
	}

	void CreateTopupMilestoneList() {
		EraseList(list.transform);
		entries.Clear();

		var entriesList = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.milestones;
		foreach (TopupMilestoneVO milestone in entriesList) {
			TopupMilestoneEntry entry = TopupMilestoneEntry.Init(list.transform);
			entry.SetupInfo(milestone);

			// mostGiftPoints becomes the largest gift_point, which is the gauge's denominator.
			if (milestone.gift_point > mostGiftPoints) {
				mostGiftPoints = milestone.gift_point;
			}

			entry.ClaimButtonClick += ClaimReward;

			// Dictionary.Add throws if two milestones share an id.
			entries.Add(milestone.id, entry);
		}

		// Uses the last result the service already holds; a null result shows zero points.
		SetRewardPointCount(ApiHandleService<TopupMilestoneService>.Instance.lastGetMileStoneResult);
	}

	void SetRewardPointCount(APIGetMileStone.GetMileStoneResult result) {
		if (result != null) {
			// Thirty points against a top milestone of 120 shows 30/120 and fills a quarter of the
			// gauge.
			rewardPointCountText.text = result.totalGiftPoint + "/" + mostGiftPoints;
			rewardPointCountGage.fillAmount = (float)result.totalGiftPoint / mostGiftPoints;
		}
		else {
			rewardPointCountText.text = 0 + "/" + mostGiftPoints;
			rewardPointCountGage.fillAmount = 0f / mostGiftPoints;
		}
	}

	void GetMileStone() {
		ApiHandleService<TopupMilestoneService>.Instance.GetMileStone(
			result =>{ 	ProcessGetMileStoneResult(result);	},
			error => { Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<TopupMilestoneService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red); }
		);
	}

	void ProcessGetMileStoneResult(APIGetMileStone.GetMileStoneResult result) {
		SetRewardPointCount(result);
		
		// Only entries whose ids appear in claimed are refreshed; unknown ids are skipped.
		foreach(string id in result.claimed) {
			if (entries.ContainsKey(id)) {
				entries[id].UpdateInfo();
			}
		}
		
	}

	/// <summary>
	/// The loader stays open until the claim returns. On success, a fresh GetMileStone updates the
	/// points and claimed entries, and the inbox is refreshed.
	/// </summary>
	void ClaimReward(TopupMilestoneEntry entry) {
		OpenLoadingDialog("LondonLoader");

		ApiHandleService<TopupMilestoneService>.Instance.ClaimMileStone(entry.Milestone.id,
			() => {
				CloseLoadingDialog();
				GetMileStone();

				ApiHandleService<InboxService>.Instance.RefreshInboxData();
			},
			error => {
				CloseLoadingDialog();
				Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<TopupMilestoneService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		});
	}

	void Update() {
		// Recomputed every frame. Only the whole days, hours and minutes of the remaining span are
		// shown.
		var span = nextMonthDate - TimeManager.Instance.GetGameTime();
		expiresText.text = string.Format(Util.GetWord("topup_milestone_expires", "Expires in {0}D {1}H {2}M"), span.Days, span.Hours, span.Minutes);
	}
}
