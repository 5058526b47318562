/*
 * Opens the leaderboard tab dialog, with or without a dialog set; each showing selects tab 0, and
 * the opening is reported to analytics once, during initialization.
 */
using UnityEngine;

public class LondonLeaderboardTabDialog : TabBaseDialogClass
{
	#region Init
	public static LondonLeaderboardTabDialog Init()
	{
		return Init<LondonLeaderboardTabDialog>(prefab: "LondonSimpleDarkDialog", content: "DarkLeaderboardTabDialog");
	}

	public static LondonLeaderboardTabDialog Init(MainDialogsSet ds)
	{
		return Init<LondonLeaderboardTabDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkLeaderboardTabDialog");
	}
	#endregion

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		SetOnShowingAction(() => SetInitialTab(0));
        AnalyticsEventReporter.Instance.LeaderboardDialogOpen();
    }
}
