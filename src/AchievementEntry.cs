/*
 * Renders one achievement as a list row in one of three states: claimed, unlocked but unclaimed,
 * or still locked. SetupInfo stores the achievement and rebuilds every widget from it, so calling
 * it again after a claim attempt refreshes the row. In the unlocked state the claim button raises
 * ClaimButtonClick with the row itself and leaves the claim to the listener, which reads the data
 * back through Achievement.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219
public class AchievementEntry : MonoBehaviour, ILoopScrollable
{
    #region Variables
    public Image[] starsFull;

	public Text achievementTitle;
	public Text achievementDescription;
	public Text achievementReward;
    public Text rewardLabel;
    public Text completeMessageLabel;

	public Button claimButton;
	public Text claimText;

	public ProgressBar progressBar;
    public GameObject rewardBlock;

    public GameObject nomalBackground;
    public GameObject completeBackground;

	/// <summary>
	/// Written only by SetupInfo; claim listeners read it through the Achievement property.
	/// </summary>
	private AchievementVO achievement;
    /// <summary>
    /// Index handed in by the looping scroll list through ScrollCellIndex.
    /// </summary>
    private int scrollIndex;
    #endregion
    #region EventHandlers
    public delegate void ClaimResultHandler(AchievementEntry entry);
    public event ClaimResultHandler ClaimButtonClick;
    #endregion
    #region Properties
	public int ScrollIndex
	{
		get {
            return this.scrollIndex;
		}
	}

	public AchievementVO Achievement
	{
		get
		{
			return achievement;
		}
	}
    #endregion
    #region PublicMethods
    public static AchievementEntry Init(Transform parent)
	{
		return Util.CreatePrefab<AchievementEntry>("DarkAchievementEntry", parent);
	}

	public void ScrollCellIndex(int idx)
	{
        this.scrollIndex = idx;
	}

	public void SetupInfo(AchievementVO achievementInfo)
	{
		this.achievement = achievementInfo;

		// The achievement is stored before this check, so a row without wired text fields still
		// carries its data.
		if (this.achievementTitle == null)
			return;

		this.achievementTitle.text = Util.GetWord(achievement.title, achievement.title);
		this.achievementDescription.text = Util.GetWord(achievement.description, achievement.description);
		// Only the first reward's amount is shown, with digit grouping: 1500 becomes "1,500" under
		// an English culture. rewardList must hold at least one item.
		this.achievementReward.text = achievement.rewardList[0].amount.ToString("N0");
        this.rewardLabel.text = Util.GetWord("reward_label", "Reward:");
        rewardBlock.SetActive(true);
		this.progressBar.gameObject.SetActive(true);
		this.claimButton.gameObject.SetActive(true);

        this.nomalBackground.SetActive(true);
        this.completeBackground.SetActive(false);

        this.completeMessageLabel.gameObject.SetActive(false);

        // Star i lights when rank reaches i+1 if claimed and i+2 if not, so an unclaimed
        // achievement shows one star fewer than its rank: rank 3 lights two stars while unclaimed
        // and three once claimed.
        for(int i=0; i<this.starsFull.Length; i++)
        {
            int achRank = i+1;

            if (!this.achievement.IsClaimed)
                achRank += 1;

            bool openStar = achievement.rank >= achRank;

            this.starsFull[i].gameObject.SetActive(openStar);
        }

        if (this.achievement.IsClaimed) {
            this.completeMessageLabel.text = Util.GetWord("achievement_complete", "Achievement Complete!");
            this.completeMessageLabel.gameObject.SetActive(true);
            this.rewardBlock.SetActive(false);
            this.progressBar.gameObject.SetActive(false);

            this.nomalBackground.SetActive(false);
            this.completeBackground.SetActive(true);
        }
        else if (this.achievement.IsUnlocked) {
			claimText.text = Util.GetWord ("claim_button", "Claim");
			// Listeners are cleared first because SetupInfo runs again after each claim attempt
			// and would otherwise stack handlers.
			this.claimButton.onClick.RemoveAllListeners ();
			this.claimButton.onClick.AddListener (() => {
				if (ClaimButtonClick != null) {
					// The button is disabled before the event fires so a second tap can't start
					// another claim; the next SetupInfo call re-enables it if the achievement is
					// still unlocked and unclaimed.
					this.claimButton.interactable = false;
					ClaimButtonClick(this);
				}
			});

            this.progressBar.gameObject.SetActive(false);
			this.claimButton.interactable = true;
		} else {
			this.claimButton.interactable = false;
			this.progressBar.gameObject.SetActive (true);
			// Progress comes from the first condition only, so conditionsList must hold at least
			// one item.
			this.progressBar.maxProgress = achievementInfo.conditionsList [0].target_value;
			this.progressBar.Init (achievementInfo.conditionsList [0].Value);
		}
    }
    #endregion
}
