/*
 * Records the player's win and loss stats and reports each finished level to the level service.
 * GameplayManager drives it through events: OnPlayerWon updates the win counters, then
 * OnGameStateChanged on GameEnded builds the full result in LevelResultManager and sends it. A
 * defeat arrives through the UI's quit-lose event and sends an empty result. IsAPIFinished and
 * OnFinishLevel let other code wait for a successful win submission, and CallAPIContinue handles
 * the paid revive request.
 */
using UnityEngine;
using LitJson;

public class GameplayBackend : MonoBehaviour {
	
	private GameplayManager gameplayManager;
	private GameplayScoring gameplayScoring;

	private LevelResultManager levelResultManager;

	/// <summary>
	/// Cleared just before the win result is sent and set only in the success callback, so a failed
	/// request leaves it false.
	/// </summary>
	private bool isAPIFinishCallBacked;

	public delegate void OnFinishLevelHandler(GameplayBackend sender);
	public event OnFinishLevelHandler OnFinishLevel;

	public bool IsAPIFinished { get { return isAPIFinishCallBacked; } }

	private void Awake() {
		gameplayManager = GetComponent<GameplayManager>();
		gameplayScoring = GetComponent<GameplayScoring>();
		levelResultManager = GetComponent<LevelResultManager>();

		// Awake looks up sibling components with GetComponent, so GameplayManager, GameplayScoring
		// and LevelResultManager must be on the same GameObject or these subscriptions throw.
		gameplayManager.OnGameStateChanged += OnGameStateChanged;
		gameplayManager.OnPlayerWin += OnPlayerWon;
		// Defeat stats come from the UI's quit-lose event rather than from
		// GameplayManager.OnPlayerDefeated, so they are counted when that event is raised.
		gameplayManager.uiController.QuitLevelEventLose += OnPlayerDefeated;
	}

	private void OnDestroy() {
		gameplayManager.OnGameStateChanged -= OnGameStateChanged;
		gameplayManager.OnPlayerWin -= OnPlayerWon;
		gameplayManager.uiController.QuitLevelEventLose -= OnPlayerDefeated;
	}

	/// <summary>
	/// Event and stage levels keep separate counters; the current level is looked up by the
	/// service's playLevelId to pick which pair to update.
	/// </summary>
	void OnPlayerWon(GameplayManager sender) {

		LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);

		if(level.IsEvent) {
			ApiHandleService<PlayerService>.Instance.player.stat.event_win_count++;
			// The percentage is recomputed from both counts after each increment, e.g. 3 wins and
			// 1 loss gives 0.75, a fraction rather than 0 to 100.
			ApiHandleService<PlayerService>.Instance.player.stat.event_win_percentage = CalculatePercentage(ApiHandleService<PlayerService>.Instance.player.stat.event_win_count, ApiHandleService<PlayerService>.Instance.player.stat.event_lose_count);
		} else {
			ApiHandleService<PlayerService>.Instance.player.stat.stage_win_count++;
			ApiHandleService<PlayerService>.Instance.player.stat.stage_win_percentage = CalculatePercentage(ApiHandleService<PlayerService>.Instance.player.stat.stage_win_count, ApiHandleService<PlayerService>.Instance.player.stat.stage_lose_count);
		}
		
	}

	void OnPlayerDefeated() {


		LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);

		if(level.IsEvent) {
			ApiHandleService<PlayerService>.Instance.player.stat.event_lose_count++;
			ApiHandleService<PlayerService>.Instance.player.stat.event_win_percentage = CalculatePercentage(ApiHandleService<PlayerService>.Instance.player.stat.event_win_count, ApiHandleService<PlayerService>.Instance.player.stat.event_lose_count);
		} else {
			ApiHandleService<PlayerService>.Instance.player.stat.stage_lose_count++;
			ApiHandleService<PlayerService>.Instance.player.stat.stage_win_percentage =  CalculatePercentage(ApiHandleService<PlayerService>.Instance.player.stat.stage_win_count, ApiHandleService<PlayerService>.Instance.player.stat.stage_lose_count);
		}

		int playable = 0;

		// Defeat submits only the level id, the 0 flag in the sixth argument and no rewards or
		// stats; both callbacks are empty, so the outcome is ignored.
		ApiHandleService<LevelService>.Instance.FinishLevel(ApiHandleService<LevelService>.Instance.playLevelId, null, null, 0, null, 0, playable, ()=>{}, ()=>{});

	}

	/// <summary>
	/// Callers always increment one of the two counts first, so total is at least 1 here and the
	/// division cannot be by zero.
	/// </summary>
	private float CalculatePercentage(int winCount, int loseCount) {
		int total = winCount + loseCount;
		return (float) winCount / (float) total;
	}

	void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState) {

		// GameplayManager sets IsPlayerWin before switching to GameEnded, so this check sees the
		// win; a defeat also reaches GameEnded but is skipped here.
		if(newState == GameStateEnum.GameEnded && gameplayManager.IsPlayerWin) {

			// Bot play records nothing and sends no request, so IsAPIFinished keeps its last
			// value.
			if(!TestGameplay.IsBotPlay) {
				LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);

				// check highest damage
				int totalDamage = gameplayManager.resolver.damage;
				// Keeps the larger of the stored record and this battle's resolver damage.
				if(totalDamage > ApiHandleService<PlayerService>.Instance.player.stat.highest_damage) {
					ApiHandleService<PlayerService>.Instance.player.stat.highest_damage = totalDamage;
				}

				// check total death
				ApiHandleService<PlayerService>.Instance.player.stat.total_enemies_defeated += gameplayManager.resolver.enemiesDefeated;

				// Reset runs before any result field is written, so the score, flags, stats and
				// rewards set below all belong to this win.
				levelResultManager.Reset();
				levelResultManager.Score = gameplayScoring.TotalScore;

				levelResultManager.SetFirstTimeWin(level);
				levelResultManager.SetLevelUp(level);

				// save stat
				BattleStats battleStats = new BattleStats();
				battleStats.highest_damage = totalDamage;
				battleStats.total_enemies_defeated = gameplayManager.resolver.enemiesDefeated;
				levelResultManager.Stats = battleStats;


				HelperPlayerVO helper = UserService.Instance.GetSelectedHelper();

				// check is_helper_from_friend
				if(helper != null) {

					levelResultManager.isHelperFromFriend = helper.IsFacebookFriend();
				}

				// Each collected chest is both listed as a reward and added to the matching total,
				// so the item list and balances are filled in the same pass.
				if(gameplayManager.teamController.chests != null) {
					foreach(ChestReward chest in gameplayManager.teamController.chests) {
						
						levelResultManager.AddReward(chest);

						// Chest types not listed here are still added by AddReward but change no
						// balance; character chests pass only an id, equipment chests also pass
						// the amount.
						switch(chest.chestType) {
						case ChestTypeEnum.SoftCurrency1Chest:
							levelResultManager.RewardBalance.soft_currency1 += chest.rewardAmount;
							break;
						case ChestTypeEnum.SoftCurrency2Chest:
							levelResultManager.RewardBalance.soft_currency2 += chest.rewardAmount;
							break;
						case ChestTypeEnum.HardCurrencyChest:
							levelResultManager.RewardBalance.hard_currency += chest.rewardAmount;
							break;
						case ChestTypeEnum.TrophyChest:
							levelResultManager.Trophy += chest.rewardAmount;
							break;
						case ChestTypeEnum.NormalCharacterChest:
							levelResultManager.AddCharacterReward(chest.rewardItemId);
							break;
						case ChestTypeEnum.BossCharacterChest:
							levelResultManager.AddCharacterReward(chest.rewardItemId);
							break;
						case ChestTypeEnum.NormalEquipmentChest:
							levelResultManager.AddEquipmentReward(chest.rewardItemId, chest.rewardAmount);
							break;
						case ChestTypeEnum.BossEquipmentChest:
							levelResultManager.AddEquipmentReward(chest.rewardItemId, chest.rewardAmount);
							break;
						}
					}
				}


				// api call
				isAPIFinishCallBacked = false;
				int playable = 0;
				// The sixth argument is 1 here and 0 on defeat; reward items, balance and stats
				// are serialized to JSON with LitJson.
				ApiHandleService<LevelService>.Instance.FinishLevel(
					ApiHandleService<LevelService>.Instance.playLevelId,
					JsonMapper.ToJson(levelResultManager.RewardItems),
					JsonMapper.ToJson(levelResultManager.RewardBalance),
					levelResultManager.Trophy,
					JsonMapper.ToJson(levelResultManager.Stats),
					1,
					playable,
					() => {
						// OnFinishLevel is raised only on success; the failure callback leaves the
						// flag false and raises nothing.
						isAPIFinishCallBacked = true;
						if(OnFinishLevel != null) {
							OnFinishLevel(this);
						}
					},
					() => {
					}
				);
			}

		}
	}

	/// <summary>
	/// Revive player by calling API
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void CallAPIContinue(bool success) {
		CallAPIContinue(success, null);
	}

	/// <summary>
	/// Revive player by calling API
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void CallAPIContinue(bool success, System.Action<GameplayBackend, bool> callback) {

		// On failure only the IAP service's current error message is shown, when non-empty, and
		// the callback is never invoked.
		if(!success) {

			if(Singleton<IAPService>.Instance.CurrentErrorMessage != string.Empty) {
				Singleton<InGameNotificationManager>.Instance.ShowMessage(Singleton<IAPService>.Instance.CurrentErrorMessage, InGameNotificationManager.MessageColor.Red);
			}

		} else {
			// The loader modal stays up until ContinueLevel answers, and both outcomes close it
			// before reporting true or false to the callback.
			var loader = LondonLoaderModal.Init();
			loader.Show();
			ApiHandleService<LevelService>.Instance.ContinueLevel(()=>{
				loader.CloseAllDialogs();
				if(callback != null) {
					callback(this, true);
				}
			}, ()=>{
				loader.CloseAllDialogs();
				if(callback != null) {
					callback(this, false);
				}
			});
		}
	}
		
}
