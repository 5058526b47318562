/*
 * Shows one top-up milestone as a row. SetupInfo stores the milestone and fills the row, and
 * UpdateInfo refreshes it from the milestone service's unlocked and claimed state. A click on the
 * claim button is forwarded as ClaimButtonClick with this entry, so a listener can tell which
 * milestone was claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopupMilestoneEntry : MonoBehaviour {

	public Button claimButton;
	public TextStateColor claimButtonText;
	public TextStateColor descriptionText;
	public TextStateColor pointText;

	public Image rewardIconImage;
	public Image checkMark;

	public TopupMilestoneVO Milestone {
		get {
			return milestone;
		}
	}

	private TopupMilestoneVO milestone;

	// When player hits claim button, this event would be raised
	public event ClaimResultHandler ClaimButtonClick;
	public delegate void ClaimResultHandler(TopupMilestoneEntry entry);

	/// <summary>
	/// Instantiates the entry prefab under the given parent and returns its component.
	/// </summary>
	public static TopupMilestoneEntry Init(Transform parent) {
		return Util.CreatePrefab<TopupMilestoneEntry>("DarkTopupMilestoneEntry", parent);
	}

	public void SetupInfo(TopupMilestoneVO milestone) {
		this.milestone = milestone;
		UpdateInfo();
	}

	/// <summary>
	/// A claimed milestone hides the button and shows the check mark. The unlocked state sets
	/// button interactivity and the text state. For example, unlocked but unclaimed gives a
	/// visible, clickable button and no check mark.
	/// </summary>
	public void UpdateInfo() {
		rewardIconImage.sprite = SpriteManager.Instance.GetImage(milestone.reward_image, true);

		claimButtonText.Text = Util.GetWord("claim_button", "Claim");
		descriptionText.Text = milestone.Description;
		// With the fallback format, a gift_point of 500 gives "500 Points".
		pointText.Text = string.Format(Util.GetWord("topup_milestone_entry_point_amount", "{0} Points"), milestone.gift_point);
		bool isUnlocked = ApiHandleService<TopupMilestoneService>.Instance.IsRewardUnlocked(milestone);
		bool isClaimed = ApiHandleService<TopupMilestoneService>.Instance.IsRewardClaimed(milestone);
		checkMark.gameObject.SetActive(isClaimed);
		claimButton.gameObject.SetActive(!isClaimed);
		claimButton.interactable = isUnlocked;

		claimButtonText.SetTextActive(isUnlocked);
		descriptionText.SetTextActive(isUnlocked);
		pointText.SetTextActive(isUnlocked);

		// Cleared first, so repeated refreshes leave one listener rather than one per call.
		claimButton.onClick.RemoveAllListeners();
		claimButton.onClick.AddListener(() => {
			if (ClaimButtonClick != null) {
				ClaimButtonClick(this);
			}
		});
	}
}
