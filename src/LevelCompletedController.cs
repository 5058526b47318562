/*
 * Drives the level-completed dialog from setup to leaving the scene. InitDialog first moves the
 * gameplay environment and units under a root that survives scene loads. It then fills the reward
 * labels, gives each chest its reward list, subscribes to the chests' events and shows the dialog.
 * Half a second after the dialog appears, OpenNextChest opens the first chest that still has
 * rewards. Each reward reported ready is applied and removed, the chest closes and the next chest
 * is tried until none is left. The dialog then becomes clickable, an optional bonus or level-up
 * dialog follows, and ReturnToWorldMap waits for the backend before switching scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LevelCompletedController : MonoBehaviour
{
	private LondonLevelCompletedDialog completedDialog;
	private LevelResultManager levelResultManager;
	private GameplayManager gameManager;
	private GameplayBackend gameBackend;
	private ChestReward currentChestReward;
	private GameObject currentRewardObject;
	private LevelCompletedChestItem currentChest;

	private LevelVO level = null;
	private System.Action callback = null;

	private GameObject sceneObject;
	private Camera savedCamera;


	public LevelResultManager LevelResultManager { get { return this.levelResultManager; } }

	/// <summary>
	/// Looks up the played level once and caches it. If the lookup returns null, fixed fallback
	/// rewards are used: 1200 coins, 50 trophies and 300 XP.
	/// </summary>
	private LevelVO GetLevelInfo()
	{
		if (level == null) {
			level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);

			if (level == null) {
				ConsoleLog.Log("[LEVEL_COMPLETED] Use Dummy Level Info");
				level = new LevelVO();
				level.reward_sc1 = 1200;
				level.reward_tp = 50;
				level.reward_xp = 300;
			}
		}
		return level;
	}

	public void InitDialog(LondonLevelCompletedDialog completedDialog, LevelResultManager levelResultManager, GameplayManager gameManager, GameplayBackend gameBackend, System.Action callback = null)
	{
		SaveSceneObjects(gameManager); //Save scene objects first before doing anything else

		this.callback = callback;
		this.completedDialog = completedDialog;
		this.levelResultManager = levelResultManager;
		this.gameManager = gameManager;
		this.gameBackend = gameBackend;

		FillScoreAndCoinsInfo(levelResultManager);

		// Chests
		this.completedDialog.bronzeChest.Init(levelResultManager.bronzeChest);
		this.completedDialog.silverChest.Init(levelResultManager.silverChest);
		this.completedDialog.goldenChest.Init(levelResultManager.goldChest);

		// Only these four events are handled: coins and trophies from bronze, and scrolls from
		// silver and gold.
		this.completedDialog.bronzeChest.coinsReadyToConsume += this.OnReadyToConsumeCoins;
		this.completedDialog.bronzeChest.trophyReadyToConsume += this.OnReadyToConsumeTrophy;
		this.completedDialog.silverChest.scrollReadyToConsume += this.OnReadyToConsumeScoll;
		this.completedDialog.goldenChest.scrollReadyToConsume += this.OnReadyToConsumeScoll;

		this.completedDialog.SetOnShownAction(() => ShowFirstChest());
		this.completedDialog.Show();
	}

	private void FillScoreAndCoinsInfo(LevelResultManager levelResultManager)
	{
		// The friend-helper fame is the configured award only when a friend's helper was used;
		// otherwise it is 0.
		if (levelResultManager.isHelperFromFriend) {
			this.completedDialog.FameAmountFromFriendHelper = GameConfig.Instance.FameAwardIfUsedHelperFromFriend;
		} else {
			this.completedDialog.FameAmountFromFriendHelper = 0;
		}

		this.completedDialog.FameAmount = GetLevelInfo().reward_fame;
		this.completedDialog.CoinsAmount = GetLevelInfo().reward_sc1;
		this.completedDialog.TrophyAmount = GetLevelInfo().reward_tp;
		
		this.completedDialog.XpAmount = GetLevelInfo().reward_xp;
	}
	
	public void OpenNextChest()
	{
		// Chests are tried in the fixed order bronze, silver, gold. The first whose OpenChest
		// reports remaining rewards starts animating and the loop stops. For example, an empty
		// bronze chest and a silver chest with two rewards opens silver.
		LevelCompletedChestItem[] availableChests = new LevelCompletedChestItem[] {
			this.completedDialog.bronzeChest,
			this.completedDialog.silverChest,
			this.completedDialog.goldenChest,
		};
		
		bool foundChest = false;
		
		for (int i=0, count = availableChests.Length; i<count; i++)
		{
			var chest = availableChests[i];
			if (chest != null && chest.OpenChest()) {
				foundChest = true;
				break;
			}
		}

		// With every chest empty, rewarding ends and the next click on the dialog closes it.
		if (!foundChest)
		{
			this.RewardingFinished();
		}
	}

	private void RewardingFinished() {
		this.completedDialog.MakeDialogClickable(() => { 
			this.CloseLevelCompletedDialog();
		});
	}

	private void ShowFirstChest()
	{
		ConsoleLog.Log("[LEVEL_COMPLETED] show chest at first time");
		StartCoroutine(WaitFor(0.5f, () => { 
			this.OpenNextChest(); 
		}));
	}

    private void WaitToShowingCharacterIcon()
    {
		StartCoroutine(WaitFor(0.2f, () => {
			FinishConsume(this.currentChest, true);
		}));
	}

	void OnReadyToConsumeCoins(LevelCompletedChestItem sender, ChestReward chestReward, GameObject rewardObject)
	{
		// Replaces the displayed coin total with this reward's amount rather than adding to it.
		this.completedDialog.CoinsAmount = chestReward.rewardAmount;
		this.FinishConsume(sender);

		UnityEngine.Debug.Log("[LEVEL_COMPLETED] OnReadyToConsumeCoins");
	}

	void OnReadyToConsumeTrophy(LevelCompletedChestItem sender, ChestReward chestReward, GameObject rewardObject)
	{
		this.completedDialog.TrophyAmount = chestReward.rewardAmount;
		this.FinishConsume(sender);
		UnityEngine.Debug.Log("[LEVEL_COMPLETED] OnReadyToConsumeTrophy");
	}

	/// <summary>
	/// The reward, its object and the chest are kept in fields because the delayed finish in
	/// WaitToShowingCharacterIcon needs the chest after this method returns.
	/// </summary>
	void OnReadyToConsumeScoll(LevelCompletedChestItem sender, ChestReward chestReward, GameObject rewardObject)
	{
		this.currentChestReward = chestReward;
		this.currentRewardObject = rewardObject;
		this.currentChest = sender;
		
		this.ConsumeScroll(chestReward);

		UnityEngine.Debug.Log("[LEVEL_COMPLETED] OnReadyToConsumeScoll");
	}

	private void ConsumeScroll(ChestReward chestReward)
	{
        // While the network is in a failed state, this returns before the delayed finish is
        // scheduled, so the chest sequence does not advance from here.
        if(NetworkManager.Instance.NetworkFailed)
        {
            return;
        }

        this.WaitToShowingCharacterIcon();
	}
	
	/// <summary>
	/// The head reward is removed before CloseChest refreshes the count, and only then is the next
	/// chest tried; this call chain is what moves the sequence from one reward to the next.
	/// </summary>
	private void FinishConsume(LevelCompletedChestItem chest, bool removeRewardQuick = false)
	{
		chest.ConsumeAward();
		chest.CloseChest(removeRewardQuick);

		this.OpenNextChest();
	}

	IEnumerator WaitFor(float seconds, System.Action callback)
    {
	    yield return new WaitForSeconds(seconds);
		UnityEngine.Debug.Log("After Waiting 2 Seconds");
		callback();
	}

	private void CloseLevelCompletedDialog()
	{
		// At most one extra dialog is shown, and a first-win currency bonus takes priority over
		// level-up. Either dialog returns to the world map when closed; with neither, the return
		// happens at once.
		if(this.levelResultManager.FirstTimeWin && GetLevelInfo().reward_hc1_once > 0) {
			LondonCurrencyRewardDialog info = LondonCurrencyRewardDialog.Init("");
			info.SetLevelResultManager(this.levelResultManager);
			info.SetButton(info.yesButton, info.Back, Util.GetWord("text_button_ok"));
			info.Show();
			info.ClosedDialogEvent += ReturnToWorldMap;
			info.content.text = GetLevelInfo().reward_hc1_once + "";
			info.title.text = Util.GetWord("first_win_bonus","First Win Bonus!");
		} else if(this.levelResultManager.LevelUp) {
			LondonLevelUpDialog info = LondonLevelUpDialog.Init("");
			info.Show();
			info.ClosedDialogEvent += ReturnToWorldMap;
			info.info.text = Util.GetWord("level_up", "Max energy increased and energy refilled");
			info.title.text = Util.GetWord("level_result_lvup_title", "Level Up!");
			info.content.text = this.levelResultManager.MaxStamina.ToString();
		} else {
			ReturnToWorldMap();
		}
	}

	public void ReturnToWorldMap()
	{
        if(NetworkManager.Instance.NetworkFailed)
        {
            return;
        }
        StartCoroutine(ReturnToWorldMapRoutine());
	}


	private IEnumerator ReturnToWorldMapRoutine()
	{
		// Polls once per frame until the backend reports its API calls finished; with no backend
		// it does not wait at all.
		while(this.gameBackend != null && !this.gameBackend.IsAPIFinished) {
			yield return null;
		}
		// Counts the characters and equipment received from gacha. Any nonzero total, for example
		// 0 characters and 2 equipment, leads to the gacha scene instead of the world map.
		int itemCount = 0;
		if (ApiHandleService<GachaService>.Instance.rewardCharacters != null) {
			itemCount += ApiHandleService<GachaService>.Instance.rewardCharacters.Count;
		}
		if (ApiHandleService<GachaService>.Instance.rewardEquipments != null) {
			itemCount += ApiHandleService<GachaService>.Instance.rewardEquipments.Count;
		}
		this.completedDialog.dialogSet.CloseAllDialogs(null);
		this.completedDialog = null;

		AllowDeleteSavedSceneObjects();			//continue in scene finishing
		
		// A callback, when one was given, replaces the built-in scene choice entirely.
		if(this.callback != null) {
			this.callback(); 
		} else if(itemCount == 0) {
			SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap);
		} else {
			TransitionController.Instance.PlayFadeOutNoClouds(true);
			SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGacha);
		}
	}

	private void Destroy()
	{
		this.completedDialog.bronzeChest.coinsReadyToConsume -= this.OnReadyToConsumeCoins;
		this.completedDialog.bronzeChest.trophyReadyToConsume -= this.OnReadyToConsumeTrophy;
		this.completedDialog.silverChest.scrollReadyToConsume -= this.OnReadyToConsumeScoll;
		this.completedDialog.goldenChest.scrollReadyToConsume -= this.OnReadyToConsumeScoll;
	}

	public void SwitchToSavedCamera()
	{
		// Enables only the camera equal to savedCamera and disables the rest; while savedCamera is
		// null, every camera found is disabled.
		var cameras = FindObjectsOfType<Camera>();

		foreach (var cam in cameras) {
			if (cam == this.savedCamera) {
				cam.enabled = true;
			} else {
				cam.enabled = false;
			}
		}
	}

	private void AdjustSavedSceneObjectsPosition()
	{
		var v = this.sceneObject.transform.position;
		v.z = -1000;
		this.sceneObject.transform.position = v;
	}


	private void SaveSceneObjects(GameplayManager gameManager)
	{
		//move environment to savedSceneObject
		//move playable character, enemies to savedSceneObject
		//create Container to container new objects

		this.sceneObject = new GameObject("SavedGameObject");
		var container = new GameObject("Container");
		container.transform.SetParent(this.sceneObject.transform);

		// Marking the root keeps it, and everything reparented under it, alive across the next
		// scene load.
		DontDestroyOnLoad(this.sceneObject);

		// Without a gameplay manager, only the empty root and container exist, but the background
		// sound is still saved.
		if (gameManager == null) {
			this.savedCamera = null;
			SoundManager.Instance.SaveSceneBg();
			return;
		}

		// add environment container to savedSceneObject
		var gameInitializer = gameManager.GetComponent<LevelInitializer>();
		var environmentContainer = gameInitializer.environmentController.environmentContainer;
		// Passing true keeps world positions, so the environment stays where it was on screen
		// after reparenting.
		environmentContainer.transform.SetParent(container.transform, true);


		//add all characters to save scene objects
		List<UnitSlot> units = new List<UnitSlot>();
		
		
		var teamController = gameInitializer.teamController;
		// Collects unit slots from every team unit and, when a wave is active, from each unit of
		// the current wave.
		foreach(var unit in teamController.teamUnits) {
			units.AddRange(unit.slots);
		}
		
		var waveController = gameInitializer.waveController;
		var currentWave = waveController.GetCurrentWave();
		if(currentWave != null)
		{
			foreach (var unit in currentWave.waveUnits) {
				units.AddRange(unit.slots);
			}
		}
		

		foreach (var slot in units) {
			slot.gameObject.transform.SetParent(container.transform, true);
		}


		this.savedCamera = null;

		SoundManager.Instance.SaveSceneBg();
	}

	private void AllowDeleteSavedSceneObjects()
	{
		this.savedCamera = null;

		if (this.sceneObject != null) {

			// Direct children of the root, such as the container, are detached before the root is
			// destroyed. The field is then cleared so that OnDestroy finds nothing left to
			// destroy.
			foreach (Transform child in this.sceneObject.transform) {
				child.SetParent(null, true);
			}

			Destroy(this.sceneObject);
			this.sceneObject = null;
		}
	}

	private void DestroySavedSceneObjects()
	{
		// Runs from OnDestroy; if the saved objects were never released, the root and its children
		// are destroyed along with the controller.
		if (this.savedCamera != null) {
			Destroy(this.savedCamera.gameObject);
		}

		if (this.sceneObject != null) {

			foreach (Transform child in this.sceneObject.transform) {
				Destroy(child.gameObject);
			}

			Destroy(this.sceneObject);
			this.sceneObject = null;
		}
	}

	private void OnDestroy()
	{
		DestroySavedSceneObjects();
	}
}
