/*
 * Shows the daily login calendar: one item per configured reward day, marked received or checked
 * against the current day count, with a progress gauge and a remaining-days message.
 * InitializeDialog fills the texts and gauge, Showing builds the items, and Shown animates today's
 * item once per new day before telling the service the dialog was opened. The static
 * currentDayCount remembers the last animated day across instances, so reopening on the same day
 * does not replay it.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class LondonDailyRewardDialog : InfinityGridList
{
	private const string dialogPrefab = "LondonSimpleDarkDialog";
	private const string contentPrefab = "DailyRewardContent";

	public Text bubbleTitleText;
	public Text bubbleDescriptionText;
	public Text consecutiveCountText;
	public Image dailyRewardDayCountGage;

	private bool shouldUpdate;
	/// <summary>
	/// Static and starting at 0, so the first new day seen after launch is animated.
	/// </summary>
	private static int currentDayCount;

	private List<DailyRewardItem> dailyRewardItems = new List<DailyRewardItem>();

	public static LondonDailyRewardDialog Init(MainDialogsSet ds) {
		return Init<LondonDailyRewardDialog>(dialogPrefab, ds, contentPrefab);
	}
	
	public override void InitializeDialog() {
		shouldUpdate = true;

		if (title != null) {
			title.text = Util.GetWord("daily_rewards", "Daily Rewards");
		}
		if (bubbleTitleText != null) {
			bubbleTitleText.text = Util.GetWord("daily_rewards_bubble_title", "Check your inbox");
		}
		if (bubbleDescriptionText != null) {
			bubbleDescriptionText.text = Util.GetWord("daily_rewards_bubble_description", "to claim daily rewards");
		}

		int todayDayCount = Singleton<DailyRewardService>.Instance.CurrentDayCount;
		int maxDayCount = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.daily_reward.Count;
		// For example, 7 configured days and a current day of 3 gives "Attend 4 more days".
		int remainDayCount = maxDayCount - todayDayCount;

		if (consecutiveCountText != null) {
			consecutiveCountText.text = string.Format(Util.GetWord("daily_rewards_consecutive_login_message", "Attend {0} more days for big reward!"), remainDayCount);
		}
		if (dailyRewardDayCountGage != null) {
			// Both values are cast to float to avoid integer division; day 3 of 7 fills about 0.43
			// of the gauge.
			dailyRewardDayCountGage.fillAmount = (float) todayDayCount / (float) maxDayCount;
		}

		base.InitializeDialog();
		buttonsContainer.SetActive(false);
	}

	protected override void Showing() {
		base.Showing();
		// This class sets shouldUpdate to true in InitializeDialog, so the list is rebuilt each
		// time the dialog shows.
		if (shouldUpdate) {
			FillList();
		}
	}

	protected override void Shown() {
		base.Shown();
		if (Singleton<DailyRewardService>.Instance.HasNewRewards && currentDayCount != Singleton<DailyRewardService>.Instance.CurrentDayCount) {
			currentDayCount = Singleton<DailyRewardService>.Instance.CurrentDayCount;
			// Day counts start at 1 and the list at 0, so day 3 animates dailyRewardItems[2]; this
			// relies on FillList having added items in day order.
			dailyRewardItems[currentDayCount - 1].PlayCheckEffect();
		}
		Singleton<DailyRewardService>.Instance.OpenedDialogOnce();
	}

	private void FillList() {
		EraseList(list.transform);
		
		dailyRewardItems.Clear();
		
		foreach (DailyRewardVO vo in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.daily_reward) {
			DailyRewardItem rewardItem = DailyRewardItem.CreateNew(list.transform);
			rewardItem.SetDay(vo.day);
			// With a current day of 3, days 1 and 2 are received and days 1 to 3 are checked, so
			// day 3 is checked but not yet received.
			rewardItem.SetReceived(vo.day < Singleton<DailyRewardService>.Instance.CurrentDayCount);
			rewardItem.SetChecked(Singleton<DailyRewardService>.Instance.CurrentDayCount >= vo.day);
			rewardItem.SetItemImage(SpriteManager.Instance.GetItemSprite(vo.reward_id));
			rewardItem.SetAmount(vo.reward_amt);

			dailyRewardItems.Add(rewardItem);
		}
	}
}
