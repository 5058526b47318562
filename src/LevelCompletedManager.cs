/*
 * Creates the level-completed dialog, attaches a controller to it and starts the reward sequence.
 * The manager, the dialog set and the controller are then kept alive across scene loads. When no
 * result data is given, it builds a sample LevelResultManager on the dialog, so the dialog can be
 * shown without gameplay. The controller receives no callback, so after closing it picks the world
 * map or gacha scene itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCompletedManager : Singleton<LevelCompletedManager>
{
	public LevelCompletedController completedController;

	private LondonLevelCompletedDialog completedDialog;

	public void Init(LevelResultManager levelResultManager, GameplayManager gameManager, GameplayBackend gameBackend, System.Action callback = null)
	{
		this.completedDialog = LondonLevelCompletedDialog.Init();
		this.completedController = this.completedDialog.GetOrAddComponent<LevelCompletedController>();

		if(levelResultManager == null) {
			levelResultManager = RunDummyData();
		}

		this.completedController.InitDialog(this.completedDialog, levelResultManager, gameManager, gameBackend, null);

		// These calls follow InitDialog, which has already moved the gameplay objects under their
		// own surviving root.
		DontDestroyOnLoad(this.gameObject);
		DontDestroyOnLoad(this.completedDialog.dialogSet.gameObject);
		DontDestroyOnLoad(this.completedController);
	}

	public void Init()
	{
		// With every argument null, sample data is used, only an empty saved root is created, and
		// the return to the world map does not wait on a backend.
		Init(null, null, null);
	}

	private LevelResultManager RunDummyData()
	{
		// Builds ten sample rewards: four coin and three trophy chests of 10 each, plus three
		// character chests sharing one id. As a result, Trophy rises by 30 and the tally for that
		// id ends at 3.
		List<ChestReward> rewards = new List<ChestReward>();
		var characters = new Dictionary<string, int>();

		rewards.Add(new ChestReward(ChestTypeEnum.SoftCurrency1Chest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.SoftCurrency1Chest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.SoftCurrency1Chest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.TrophyChest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.TrophyChest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.TrophyChest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.SoftCurrency1Chest, "", 10));
		rewards.Add(new ChestReward(ChestTypeEnum.NormalCharacterChest, "char_CF_11_1", 0));
		rewards.Add(new ChestReward(ChestTypeEnum.BossCharacterChest, "char_CF_11_1", 0));
		rewards.Add(new ChestReward(ChestTypeEnum.BossCharacterChest, "char_CF_11_1", 0));

		var runManager = completedDialog.GetOrAddComponent<LevelResultManager>();
		runManager.Reset();
		runManager.Score = 100;

		if (rewards != null) {
			foreach (var reward in rewards) {
				runManager.AddReward(reward);
				switch (reward.chestType) {
				case ChestTypeEnum.SoftCurrency1Chest:
					PlayerCurrencyRO currencyObj = runManager.RewardBalance;
					currencyObj.soft_currency1 = currencyObj.soft_currency1 + reward.rewardAmount;
					break;
				case ChestTypeEnum.TrophyChest:
					runManager.Trophy += reward.rewardAmount;
					break;
				case ChestTypeEnum.NormalCharacterChest:
					if (characters.ContainsKey(reward.rewardItemId)) {
						characters[reward.rewardItemId]++;
					}
					else {
						characters[reward.rewardItemId] = 1;
					}
					runManager.AddCharacterReward(reward.rewardItemId);
					break;
				case ChestTypeEnum.BossCharacterChest:
					if (characters.ContainsKey(reward.rewardItemId)) {
						characters[reward.rewardItemId]++;
					}
					else {
						characters[reward.rewardItemId] = 1;
					}
					runManager.AddCharacterReward(reward.rewardItemId);
					break;
				}

			}
		}

		return runManager;
	}
}
