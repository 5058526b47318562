/*
 * Holds one chest's queue of rewards, shows how many remain and plays its open and close
 * animations. OpenChest starts the open animation only while rewards remain. ChestOpened spawns a
 * reward prefab for the head of the queue and listens for it to report readiness.
 * ChestReadyToConsume then raises one of three events by reward type. The listener is expected to
 * call ConsumeAward before CloseChest so that the refreshed count excludes the consumed reward.
 * Every read of the current reward uses index 0, so the queue must be non-empty at those points.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCompletedChestItem : MonoBehaviour
{
	/// <summary>
	/// Shared signature for the three chest events and for the spawned award's readyToConsume
	/// event.
	/// </summary>
	public delegate void ReadyToConsumeHandler(LevelCompletedChestItem sender, ChestReward chestReward, GameObject rewardObject);

	public event ReadyToConsumeHandler coinsReadyToConsume;
	public event ReadyToConsumeHandler trophyReadyToConsume;
	public event ReadyToConsumeHandler scrollReadyToConsume;

	public GameObject coinPrefab;
	public GameObject scrollPrefab; 
	public GameObject rareScrollPrefab;
    public GameObject trophyPrefab;
	public GameObject rewardSpawner;
	public LevelCompletedAwardsAmount awardAmount;

	private List<ChestReward> chestItems;
	private GameObject reward;

	private Animator animator;

	public int GetChestsAmount()
	{
		return this.chestItems.Count;
	}

	public void Init(List<ChestReward> chestItems)
	{
		this.chestItems = chestItems;
		this.animator = GetComponent<Animator>();
		this.UpdateAwardsAmount();
	}
	
	/// <summary>
	/// Shows the queue length minus decreaseNumber. For example, with three rewards and no argument
	/// the label reads 3, and at zero the label object is hidden.
	/// </summary>
	private void UpdateAwardsAmount(int decreaseNumber = 0)
	{
		this.awardAmount.SetAwardAmount(this.GetChestsAmount() - decreaseNumber);
	}

	public bool OpenChest()
	{
		ConsoleLog.Log("[LEVEL_COMPLETED] openChest");
		bool ret = this.GetChestsAmount() > 0;

		if (ret) {
			this.animator.SetTrigger("OpenChest");	
		}

		return ret;
	}

	/// <summary>
	/// When removeRewardQuick is true, the award is destroyed at once; otherwise it destroys itself
	/// a second later. The count refresh at the end assumes ConsumeAward already ran, so three
	/// rewards show as two.
	/// </summary>
	public void CloseChest(bool removeRewardQuick = false)
	{
		this.animator.SetTrigger("CloseChest");

		if (removeRewardQuick) {
			Destroy(this.reward);
		} else {
			this.reward.GetComponent<LevelCompletedThrowingAward>().RaiseFinishConsume();
		}
		

		this.UpdateAwardsAmount();
	}

	public void ConsumeAward()
	{
		this.chestItems.RemoveAt(0);
	}

	private ChestTypeEnum GetAwardType()
	{
		return GetCurrentChest().chestType;
	}

	private ChestReward GetCurrentChest()
	{
		return this.chestItems[0];
	}

	private ChestColor GetChestColor()
	{
		return GetCurrentChest().chestColor;
	}

	public void ChestOpened()
	{
		Singleton<SoundManager>.Instance.PlayFx(SoundFx.ChestOpen, 1f, 1f);
		
		this.reward = null;

		// Bronze chests get the coin or trophy prefab according to the reward type; every other
		// colour gets the scroll prefab.
		if (GetChestColor() == ChestColor.Bronze) {
			if (GetAwardType() == ChestTypeEnum.SoftCurrency1Chest) {
				this.reward = coinPrefab;
			}

			if(GetAwardType() == ChestTypeEnum.TrophyChest) {
				this.reward = trophyPrefab;
			}

		} else {
			this.reward = scrollPrefab;
		}

		// The prefab reference is replaced by the spawned instance, which CloseChest later
		// destroys or tells to finish.
		this.reward = Util.CreatePrefab(this.reward, this.rewardSpawner.transform);
		var currentAward = this.reward.GetComponent<LevelCompletedThrowingAward>();
		currentAward.chestReward = GetCurrentChest();
		currentAward.readyToConsume += this.ChestReadyToConsume;
	}

	private void Destroy()
	{
		var currentAward = this.reward.GetComponent<LevelCompletedThrowingAward>();
		currentAward.readyToConsume -= this.ChestReadyToConsume;
	}

	/// <summary>
	/// The chest argument is ignored and the events are raised with this, so listeners receive the
	/// chest even though the award passes null as sender.
	/// </summary>
	public void ChestReadyToConsume(LevelCompletedChestItem chest, ChestReward chestReward, GameObject rewardObject)
	{
		switch(chestReward.chestType) {
		case ChestTypeEnum.SoftCurrency1Chest:
			this.RaiseCoinsReadyToConsume(chestReward, rewardObject);
			break;
        case ChestTypeEnum.TrophyChest:
            this.RaiseTrophyReadyToConsume(chestReward, rewardObject);
            break;
		case ChestTypeEnum.BossCharacterChest:
		case ChestTypeEnum.NormalCharacterChest:
		case ChestTypeEnum.BossEquipmentChest:
		case ChestTypeEnum.NormalEquipmentChest:
			this.RaiseScrollReadyToConsume(chestReward, rewardObject);
			break;
		}
	}

	private void RaiseCoinsReadyToConsume(ChestReward chestReward, GameObject rewardObject)
	{
		if(this.coinsReadyToConsume != null)
		{
			this.coinsReadyToConsume(this, chestReward, rewardObject);
		}
	}

	private void RaiseTrophyReadyToConsume(ChestReward chestReward, GameObject rewardObject)
	{
		if (this.trophyReadyToConsume != null) {
			this.trophyReadyToConsume(this, chestReward, rewardObject);
		}
	}

	private void RaiseScrollReadyToConsume(ChestReward chestReward, GameObject rewardObject)
	{
		if(this.scrollReadyToConsume != null) {
			this.scrollReadyToConsume(this, chestReward, rewardObject);
		}
	}
}
