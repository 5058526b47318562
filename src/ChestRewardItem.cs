/*
 * Shows one chest reward. SetChestImage maps the chest type to sprite names for the closed chest,
 * the opened chest and the reward icon, then loads all three from SpriteManager. The two character
 * chests hide the amount label and show a scroll icon. EnableButton raises chestAnimationEnded for
 * subscribers, and PlaySound plays the chest-open effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardItem : ImageDialogButton {
	public Image chestImage;
	public Image openedChestImage;
	public Image rewardImage;
	public Text amount;

	public delegate void ContinueButtonHandler();
	public event ContinueButtonHandler chestAnimationEnded;

	public static ChestRewardItem CreateObject(GameObject parent)
	{
		// CreateButton reads the static prefabName, so the name is set immediately before the
		// call.
		prefabName = "ChestRewardItem";
		return CreateButton<ChestRewardItem>(parent);
	}

	public void SetChestImage(ChestTypeEnum chestType)
	{
		string chestAssetName = string.Empty;
		string rewardAssetName = string.Empty;
		string chestOpenAssetName = string.Empty;

		switch (chestType)
		{
			// The four currency and trophy chests share the "reward1" chest art and differ only in
			// the reward icon.
			case ChestTypeEnum.SoftCurrency1Chest:
				chestAssetName = "reward1";
				chestOpenAssetName = "reward1_chest_open";
				rewardAssetName = "coin";
				break;
			case ChestTypeEnum.SoftCurrency2Chest:
				chestAssetName = "reward1";
				chestOpenAssetName = "reward1_chest_open";
				rewardAssetName = "fame";
				break;
			case ChestTypeEnum.HardCurrencyChest:
				chestAssetName = "reward1";
				chestOpenAssetName = "reward1_chest_open";
				rewardAssetName = "gem";
				break;
			case ChestTypeEnum.TrophyChest:
				chestAssetName = "reward1";
				chestOpenAssetName = "reward1_chest_open";
				rewardAssetName = "trophy";
				break;
			case ChestTypeEnum.NormalCharacterChest:
				chestAssetName = "reward2";
				chestOpenAssetName = "reward2_chest_open";
				rewardAssetName = "common_scroll";
				// Character chests show no amount label.
				this.amount.gameObject.SetActive(false);
				break;
			case ChestTypeEnum.BossCharacterChest:
				chestAssetName = "reward3";
				chestOpenAssetName = "reward3_chest_open";
				rewardAssetName = "rare_scroll";
				this.amount.gameObject.SetActive(false);
				break;
			default:
				break;
		}

		chestImage.sprite = SpriteManager.Instance.GetImage(chestAssetName);
		rewardImage.sprite = SpriteManager.Instance.GetImage(rewardAssetName);
		openedChestImage.sprite = SpriteManager.Instance.GetImage(chestOpenAssetName);
	}

	/// <summary>
	/// Raises chestAnimationEnded only when something has subscribed; it changes no button state
	/// itself.
	/// </summary>
	public void EnableButton()
	{
		if (chestAnimationEnded != null)
			chestAnimationEnded();
	}

	public void PlaySound()
	{
		Singleton<SoundManager>.Instance.PlayFx(SoundFx.ChestOpen);
	}
}
