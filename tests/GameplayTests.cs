/*
 * Runs battles end to end, from starting a level to the win, the loss and the tutorial. Each test
 * gets a fresh server from the constructor and boots the client against it through BootToWorldMap
 * or BootIntoTheTutorial. It then advances the engine with EngineHost.Run and Frame and with taps,
 * drags and back presses. Finally it checks both the scene's objects and the player's record on
 * the server. onServer is only set by the boot helpers, so Stat and any assertion on it need a
 * boot first. Dispose resets the engine and disposes the server after each test, and the "Engine"
 * collection keeps these tests from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TouchScreen;

// The battle: a level started from the world map, its turns, the win, the loss and its revive,
// pause and speed, auto-combat and the in-battle tutorial, driven through the scene's buttons and
// the board's touches against the stand-in server.
[Collection("Engine")]
public class GameplayTests : IDisposable
{
	/// <summary>
	/// Shared by every test and passed to Boot.Start as the client's data folder.
	/// </summary>
	static readonly string DataPath = TestData.Folder;

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own server from
	/// TestData.NewStart.
	/// </summary>
	readonly GameServer server;
	/// <summary>
	/// The player's live record on the server, assigned by the boot helpers. Assertions read it
	/// after the client's calls, so they see what the server changed.
	/// </summary>
	GameServerStub.Player onServer;

	public GameplayTests()
	{
		server = TestData.NewStart();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	#region Helpers
	/// <summary>
	/// Creates a player who has finished the tutorial and looks up its server record. It lets setUp
	/// edit that record before the client boots, then waits for the map plus two settling seconds.
	/// </summary>
	void BootToWorldMap(Action<GameServerStub.Player> setUp = null)
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		onServer = server.State.Players[uuid];
		// setUp runs before Boot.Start, so stamina, gems or team changes are already in place when
		// the client first loads the player.
		if (setUp != null) setUp(onServer);
		Boot.Start(DataPath, server, uuid);
		// RunUntil gives up quietly when time runs out; the caller's later asserts report the
		// failure.
		RunUntil(() => Application.loadedLevelName == "WorldMap", 300f);
		EngineHost.Run(2f);
	}

	// A level's button on the map (the first level's unless named), the first helper, Play: the
	// level's battle up to the team's first positioning.
	void StartLevel(Action<GameServerStub.Player> setUp = null, string levelButton = "selectLevelButton")
	{
		BootToWorldMap(setUp);
		Tap(GameObject.Find(levelButton));
		Tap(Shown<HelperItem>().item);
		Tap(Shown<SinglePlayerLobbyDialog>().playButton);
		// Manager is found again on every access and is null until the battle scene has built it,
		// so it is checked before GameState.
		RunUntil(() => Application.loadedLevelName == "GamePlay" && Manager != null && Manager.GameState == GameStateEnum.TeamPositioning, 60f);
		// Turns a timeout of the wait above into a failure here rather than in a later step.
		Assert.Equal(GameStateEnum.TeamPositioning, Manager.GameState);
	}

	/// <summary>
	/// The condition is checked before each half-second step, so nothing runs if it already holds.
	/// A 60-second budget allows at most 120 steps, and a timeout never throws.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f) EngineHost.Run(0.5f);
	}

	static T Shown<T>() where T : Component
	{
		// Fails with the type's name when no such component exists in the scene.
		T found = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(found != null, typeof(T).Name + " is not shown");
		return found;
	}

	/// <summary>
	/// Not cached, because the manager changes with each scene load and is null outside the battle.
	/// </summary>
	static GameplayManager Manager { get { return UnityEngine.Object.FindObjectOfType<GameplayManager>(); } }

	// A finger put down on one board slot, moved over the board to another and lifted.
	static void Drag(UnitSlot from, UnitSlot to)
	{
		Camera camera = Camera.main;
		// The first frame presses at the source slot's screen point, with both the down and held
		// keys set.
		Input.mousePosition = camera.WorldToScreenPoint(from.transform.position);
		Input.KeysDown.Add(KeyCode.Mouse0);
		Input.KeysHeld.Add(KeyCode.Mouse0);
		EngineHost.Frame();
		// Ten frames move the finger along a straight line, from 10% of the way to the target up
		// to the target itself.
		for (int i = 1; i <= 10; i++)
		{
			Input.mousePosition = camera.WorldToScreenPoint(Vector3.Lerp(from.transform.position, to.transform.position, i / 10f));
			EngineHost.Frame();
		}
		// A last frame lifts the finger over the target, and half a second lets the drop settle.
		Input.KeysHeld.Remove(KeyCode.Mouse0);
		Input.KeysUp.Add(KeyCode.Mouse0);
		EngineHost.Frame();
		EngineHost.Run(0.5f);
	}

	// The team's slot that faces the slot of an enemy (rows mirrored across the two boards).
	static UnitSlot SlotFacing(BaseGameUnit enemy)
	{
		TeamBoardController board = Manager.teamController.Board;
		// Only the row is mirrored and the column is kept. On a board three rows deep, an enemy in
		// row 0 faces the team's row 2.
		return board.GetSlot(enemy.unitPosition.x, board.Dimension.y - 1 - enemy.unitPosition.y);
	}

	// The yes or no button of the ribbon dialog on top.
	static void Answer(bool yes)
	{
		LondonRibbonDialog ribbon = UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>().Last();
		// Whichever dialog FindObjectsOfType lists last is the one answered.
		Tap(yes ? ribbon.yesButton : ribbon.noButton);
	}

	int Stat(string key)
	{
		// Reads one counter from the player's stat record on the server, such as stage_win_count.
		return State.Int(onServer.stat, key);
	}
	#endregion

	#region Start and turns
	[Fact]
	public void StartingALevelSpendsItsStaminaAndSetsTheTeamAgainstTheFirstWave()
	{
		int stamina = 0;
		// The stamina is read in setUp, before the client boots, so the difference below is what
		// starting the level cost.
		StartLevel(p => stamina = server.State.CurrentStamina(p));

		Assert.Equal("1-1", onServer.currentLevel);
		// The level start is expected to cost exactly 3 stamina.
		Assert.Equal(stamina - 3, server.State.CurrentStamina(onServer));
		// The team of three and the chosen helper stand on the board; the first wave faces them.
		Assert.Equal(4, Manager.teamController.teamUnits.Count);
		// Exactly one of the four units carries the helper's icon.
		Assert.Single(Manager.teamController.teamUnits, u => u.GetComponentInChildren<HelperIconIndicator>() != null);
		Assert.NotEmpty(Manager.waveController.GetCurrentWave().GetOpponentUnits());
	}

	[Fact]
	public void TooLittleStaminaOffersARefillInsteadOfTheLevel()
	{
		// Two stamina and two gems are too few both to start the level and to pay for a refill.
		BootToWorldMap(p => { server.State.SetStamina(p, 2); p.hard = 2; });
		Tap(GameObject.Find("selectLevelButton"));
		Tap(Shown<HelperItem>().item);
		Tap(Shown<SinglePlayerLobbyDialog>().playButton);
		EngineHost.Run(2f);

		Assert.Equal("WorldMap", Application.loadedLevelName);
		// The server never recorded a started level.
		Assert.Null(onServer.currentLevel);

		// Too few gems for the refill from the map's energy button: Buy opens the gem shop.
		Shown<LondonStaminaDialog>().CloseAllDialogs();
		Tap(GameObject.Find("StaminaButton"));
		// The container's first dialog button is the one tapped as Buy.
		Tap(Shown<LondonStaminaDialog>().buttonsContainer.GetComponentInChildren<ImageDialogButton>().button);
		Answer(true);
		Shown<LondonIAPDialog>();
	}

	[Fact]
	public void AHeroMovedToFaceAnEnemyHitsItWhenTheTeamAttacks()
	{
		StartLevel();
		OpponentUnit enemy = Manager.waveController.GetCurrentWave().GetOpponentUnits().First();
		UnitSlot facing = SlotFacing(enemy);
		// Picks a hero who is not already on the facing slot, so the drag really moves someone.
		PlayerCharacterUnit hero = Manager.teamController.teamUnits.First(u => u.GetMainSlot() != facing);
		int hp = enemy.CurrentHP;

		Drag(hero.GetMainSlot(), facing);
		Assert.Same(hero, facing.ContentUnit);
		Tap(GameObject.Find("AttackButton"));
		// The turn counts as resolved once the state has left both the passive-ability and
		// fighting phases.
		RunUntil(() => Manager.GameState != GameStateEnum.ApplyPassiveAbilities && Manager.GameState != GameStateEnum.Fighting, 60f);

		// Unity's == is true for a destroyed object, so a killed enemy also passes.
		Assert.True(enemy == null || enemy.CurrentHP < hp, "the enemy took no damage");
		Assert.True(Manager.resolver.damage > 0);
		Assert.Equal(2, Manager.TurnCount);
	}

	[Fact]
	public void AHerosAbilityButtonQueuesItsAbilityFirstAndASecondTapTakesItBack()
	{
		StartLevel();
		// The last hero with an ability is taken so that queueing it visibly moves it to the front
		// of teamUnits.
		PlayerCharacterUnit hero = Manager.teamController.teamUnits.Last(u => u.AbilityButton != null);

		Tap(hero.AbilityButton);
		Assert.True(hero.AbilityButton.isActivated);
		Assert.Equal("1", hero.AbilityButton.queueText.text);
		Assert.Same(hero, Manager.teamController.teamUnits[0]);

		Tap(hero.AbilityButton);
		Assert.False(hero.AbilityButton.isActivated);
		Assert.Equal("", hero.AbilityButton.queueText.text);
	}

	[Fact]
	public void TheBossPlaysItsSpecialAttackStepAsASpecialAttackThatHitsByTheStepsMultiplier()
	{
		StartLevel();
		OpponentUnit boss = null;
		BaseCharacterUnit target = null;
		int hp = 0, plainHit = 0;
		// The hit of an opponent's special attack scene: its target's HP, and the boss's plain hit on
		// that target with the same draws of chance as the special attack's.
		Manager.resolver.specialAttackScene.OnSpecialAttackHit += () =>
		{
			// Only the first special attack made in the opponents' phase is recorded.
			if (target != null || Manager.resolver.fightState != FightingStateEnum.OpponentAction) return;
			// Exactly one opponent must be in a SpecialAttack action at that moment.
			boss = Manager.waveController.GetCurrentWave().GetOpponentUnits().Single(o => o.Resolver.actionType == FightActionType.SpecialAttack);
			target = (BaseCharacterUnit)boss.LockedTargetUnit;
			hp = target.CurrentHP;
			AttackInfo info = new AttackInfo();
			RandomService.Instance.Seed = 1;
			plainHit = boss.GetAttackPower(target, ref info, true, true);
			// Reseeding after the trial call rewinds the generator, so the real special attack
			// draws the same numbers as plainHit did.
			RandomService.Instance.Seed = 1;
		};
		// Auto-combat plays the turns without taps, and double speed shortens the wait.
		Shown<AutoCombatUIManager>().ChangeCombatMode();
		Tap(GameObject.Find("X2Button"));
		RunUntil(() => target != null, 1200f);

		Assert.True(target != null, "no opponent played a special attack");
		Assert.IsType<BossUnit>(boss);
		ActionPatternItem step = boss.GetPendingAction();
		Assert.Equal(FightActionType.SpecialAttack, step.type);
		// The damage must equal the plain hit times the step's multiplier, truncated. A plain hit
		// of 41 with a multiplier of 1.5 gives 61.5, so 61.
		Assert.Equal((int)(plainHit * step.damage_multiplier), hp - target.CurrentHP);
	}

	[Fact]
	public void AGuardiansGuardLowersTheDamageItTakes()
	{
		// Puts a new F4-11 item into the third slot of the first team before boot.
		StartLevel(p => p.teams[0]["characters"][2]["iuid"] = server.State.AddItem(p, "F4-11", true).iuid);
		PlayerCharacterUnit guardian = Manager.teamController.teamUnits.Single(u => u.GetSrc() == "F4-11");
		OpponentUnit enemy = Manager.waveController.GetCurrentWave().GetOpponentUnits().First();
		// A stronger enemy than the CMS's, whose hit passes the Guardian's defence.
		enemy.UnitStats.physicalAttack = 100;
		// Each call reseeds to 1, so the two calls differ only in whether the guard is up.
		Func<int> hit = () => { AttackInfo info = new AttackInfo(); RandomService.Instance.Seed = 1; return enemy.GetAttackPower(guardian, ref info, true, true); };
		int unguarded = hit();

		Tap(GameObject.Find("AttackButton"));
		// The hit is measured as soon as the fight starts, while the guard is in effect.
		RunUntil(() => Manager.GameState == GameStateEnum.Fighting, 30f);

		Assert.True(hit() < unguarded, "Guard did not lower the enemy's hit");
	}

	[Fact]
	public void AQueuedSlashHitsEveryEnemyInItsArea()
	{
		StartLevel();
		PlayerCharacterUnit hero = Manager.teamController.teamUnits.First(u => u.AbilityButton != null && u.GetAreaAttackAbility() != null);
		BaseWave wave = Manager.waveController.GetCurrentWave();
		AOEPart[] area = hero.GetAreaAttackAbility().AbilityInfo.GetAOEParts();
		// Targets the enemy whose area around it holds the most enemies. The list of hit enemies
		// is then fixed before the attack.
		OpponentUnit target = wave.GetOpponentUnits().OrderByDescending(e => wave.board.GetSlotsUsingAOEData(area, e.unitPosition).Count(s => s.ContentUnit is OpponentUnit)).First();
		List<OpponentUnit> inArea = wave.board.GetSlotsUsingAOEData(area, target.unitPosition).Select(s => s.ContentUnit as OpponentUnit).Where(e => e != null).ToList();
		Dictionary<OpponentUnit, int> hp = inArea.ToDictionary(e => e, e => e.CurrentHP);

		// Drags only when the hero is not already facing the target, since dragging onto its own
		// slot would do nothing.
		if (SlotFacing(target) != hero.GetMainSlot()) Drag(hero.GetMainSlot(), SlotFacing(target));
		Tap(hero.AbilityButton);
		Tap(GameObject.Find("AttackButton"));
		RunUntil(() => Manager.GameState != GameStateEnum.ApplyPassiveAbilities && Manager.GameState != GameStateEnum.Fighting, 60f);

		Assert.True(inArea.Count > 1, "the slash's area holds one enemy");
		Assert.All(inArea, e => Assert.True(e == null || e.CurrentHP < hp[e], "an enemy in the area took no damage"));
	}
	#endregion

	#region Win
	[Fact]
	public void WinningPaysTheLevelsRewardsAndTheDialogsLeadOffTheBattle()
	{
		int exp = 0, coins = 0, trophies = 0, fame = 0;
		// The balances are captured before boot, so the asserts below measure what the win paid.
		StartLevel(p => { exp = p.exp; coins = p.soft1; trophies = p.trophies; fame = p.soft2; });
		Tap(GameObject.Find("InstantWinButton"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LondonLevelCompletedDialog>() != null, 30f);

		// The HUD counts boss, normal and value chests apart.
		List<ChestReward> chests = Shown<TeamController>().chests;
		int boss = chests.Count(c => c.chestType == ChestTypeEnum.BossCharacterChest || c.chestType == ChestTypeEnum.BossEquipmentChest);
		int normal = chests.Count(c => c.chestType == ChestTypeEnum.NormalCharacterChest || c.chestType == ChestTypeEnum.NormalEquipmentChest);
		GameplayUIController hud = Shown<GameplayUIController>();
		// Compares the counters in the order boss, normal, value, where value is every other
		// chest. Five chests with one boss and three normal give "1", "3", "1".
		Assert.Equal(new[] { boss, normal, chests.Count - boss - normal }.Select(n => n.ToString()), new[] { hud.bossChest, hud.normalChest, hud.valueChest }.Select(c => c.fxController.counter.text));

		Assert.True(Manager.IsPlayerWin);
		Assert.Null(onServer.currentLevel);
		Assert.Equal(1, State.Int(onServer.playedLevels["1-1"], "play_count"));
		Assert.Equal(1, Stat("stage_win_count"));
		Assert.Equal(exp + 30, onServer.exp);
		// At least 100 coins are expected, and more also passes.
		Assert.True(onServer.soft1 >= coins + 100);

		// The chests open one by one, then a tap closes the dialog; the first win pays its gems.
		RunUntil(() => Shown<LondonLevelCompletedDialog>().dialogBlocker.GetComponent<Button>().interactable, 60f);
		Assert.Equal(trophies + Shown<LondonLevelCompletedDialog>().TrophyAmount, onServer.trophies);
		Assert.Equal(fame + Shown<LondonLevelCompletedDialog>().FameAmount, onServer.soft2);
		Tap(Shown<LondonLevelCompletedDialog>().dialogBlocker);
		Tap(Shown<LondonCurrencyRewardDialog>().yesButton);
		RunUntil(() => Application.loadedLevelName != "GamePlay", 30f);
		// Leaving the battle may land on either the map or the Gacha scene.
		Assert.Contains(Application.loadedLevelName, new[] { "WorldMap", "Gacha" });
	}

	[Fact]
	public void AutoCombatPlaysTheLevelToTheWin()
	{
		StartLevel();
		AutoCombatUIManager auto = Shown<AutoCombatUIManager>();
		// A first play of the level hides the toggle; its handler is what the toggle calls.
		Assert.False(auto.autocombatButton.gameObject.activeSelf);
		auto.ChangeCombatMode();
		Tap(GameObject.Find("X2Button"));
		// The level's result dialog follows the server's answer to the ended level.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LondonLevelCompletedDialog>() != null, 1200f);

		Assert.True(Manager.IsPlayerWin);
		Assert.Equal(1, Stat("stage_win_count"));
	}

	[Fact]
	public void TheAutoCombatToggleShowsOnAReplay()
	{
		// Gives the player a played record for 1-1 before boot, so the level counts as a replay.
		StartLevel(p => p.playedLevels["1-1"] = State.PlayedLevel("1-1", 10, 1));
		AutoCombatUIManager auto = Shown<AutoCombatUIManager>();
		Assert.True(auto.autocombatButton.gameObject.activeSelf);

		Tap(auto.autocombatButton);
		Assert.Equal(AutoCombatUIManager.CombatMode.Auto, auto.combatMode);
		// In auto mode the manual attack button is disabled.
		Assert.False(GameObject.Find("AttackButton").GetComponent<Button>().interactable);
	}
	#endregion

	#region Lose
	[Fact]
	public void ALostTeamRevivesForGems()
	{
		int gems = 0;
		StartLevel(p => gems = p.hard);
		Tap(GameObject.Find("InstantLoseButton"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LondonLoseDialog>() != null, 10f);
		Answer(true);
		RunUntil(() => Manager.GameState == GameStateEnum.TeamPositioning, 30f);

		// A revive is expected to cost 5 gems and to bring all four units back to positioning.
		Assert.Equal(gems - 5, onServer.hard);
		Assert.Equal(GameStateEnum.TeamPositioning, Manager.GameState);
		Assert.Equal(4, Manager.teamController.teamUnits.Count(u => !u.IsDead));
	}

	[Fact]
	public void TooFewGemsForAReviveOffersToBuySome()
	{
		StartLevel(p => p.hard = 2);
		Tap(GameObject.Find("InstantLoseButton"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LondonLoseDialog>() != null, 10f);
		Answer(true);

		// The revive was refused: the gems are untouched and the battle stays ended while the
		// prompt is shown.
		Assert.Equal(2, onServer.hard);
		Assert.Equal(GameStateEnum.GameEnded, Manager.GameState);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.content.text.Contains("enough gems"));

		// Buy opens the gem shop; closing it, or No on the prompt, gives back a working offer.
		Answer(true);
		// Closing the shop returns to the loss dialog, whose Yes prompts again. No on that prompt
		// opens no shop, and No on the loss dialog leads to the give-up dialog.
		Tap(Shown<LondonIAPDialog>().closeButton);
		Shown<LondonLoseDialog>();
		Answer(true);
		Answer(false);
		Assert.Null(UnityEngine.Object.FindObjectOfType<LondonIAPDialog>());
		Answer(false);
		Shown<LondonGiveUpDialog>();
	}

	[Fact]
	public void GivingUpAfterALossEndsTheLevelLostOnTheMap()
	{
		int gems = 0;
		StartLevel(p => gems = p.hard);
		Tap(GameObject.Find("InstantLoseButton"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LondonLoseDialog>() != null, 10f);
		// No on the revive offer leads to the give-up question, and Yes there confirms the loss.
		Answer(false);
		Shown<LondonGiveUpDialog>();
		Answer(true);
		Shown<LondonGameOverDialog>();
		RunUntil(() => Application.loadedLevelName == "WorldMap", 30f);

		Assert.Equal("WorldMap", Application.loadedLevelName);
		// Giving up costs no gems.
		Assert.Equal(gems, onServer.hard);
		Assert.Null(onServer.currentLevel);
		Assert.Equal(1, Stat("stage_lose_count"));
		Assert.Equal(0, Stat("stage_win_count"));
	}

	[Fact]
	public void ALevelWithoutContinuesEndsAtOnce()
	{
		// The CMS's level 1-2 offers no continue.
		StartLevel(null, "Level 1-2");
		Tap(GameObject.Find("InstantLoseButton"));
		// One second is enough for the loss dialog to have appeared if the level had one.
		EngineHost.Run(1f);

		Assert.Null(UnityEngine.Object.FindObjectOfType<LondonLoseDialog>());
		Shown<LondonGameOverDialog>();
		RunUntil(() => Application.loadedLevelName == "WorldMap", 30f);
		Assert.Equal(1, Stat("stage_lose_count"));
	}
	#endregion

	#region Pause and speed
	[Fact]
	public void PauseStopsTheBattleAndItsGiveUpLeavesTheLevel()
	{
		StartLevel();
		Tap(GameObject.Find("PauseButton"));
		LondonPauseDialog pause = Shown<LondonPauseDialog>();
		// Pausing stops game time completely.
		Assert.Equal(0f, Time.timeScale);

		// The dialog's buttons are found by name among its children.
		Tap(pause.GetComponentsInChildren<Button>().First(b => b.name == "giveUpButton"));
		Answer(true);
		RunUntil(() => Application.loadedLevelName == "WorldMap", 30f);

		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.Equal(1, Stat("stage_lose_count"));
	}

	[Fact]
	public void ResumingThePauseLetsTimeRunAgain()
	{
		StartLevel();
		Tap(GameObject.Find("PauseButton"));
		Tap(Shown<LondonPauseDialog>().GetComponentsInChildren<Button>().First(b => b.name == "resumeButton"));

		Assert.Null(UnityEngine.Object.FindObjectOfType<LondonPauseDialog>());
		// Compared to two decimal places.
		Assert.Equal(1f, Time.timeScale, 2);
		// The server still holds the level as current, so resuming did not end it.
		Assert.Equal("1-1", onServer.currentLevel);
	}

	[Fact]
	public void TheBackKeyPausesTheBattleAndASecondPressResumesIt()
	{
		StartLevel();
		PressBack();
		Shown<LondonPauseDialog>();
		Assert.Equal(0f, Time.timeScale);

		PressBack();
		Assert.Null(UnityEngine.Object.FindObjectOfType<LondonPauseDialog>());
		Assert.Equal(1f, Time.timeScale, 2);
	}

	[Fact]
	public void DoubleSpeedRunsTheFightTwiceAsFastAndIsRemembered()
	{
		StartLevel();
		Tap(GameObject.Find("X2Button"));
		// While the team is placed the speed stays normal; the fight runs doubled.
		Assert.Equal(1f, Time.timeScale);
		Tap(GameObject.Find("AttackButton"));
		EngineHost.Run(2f);

		Assert.Equal(2f, Time.timeScale, 2);
		// The choice is also stored in ClientSetting.
		Assert.True(ClientSetting.Instance.IsDoubleSpeedOn);
	}
	#endregion

	#region Tutorial
	// A new player's first battle: the tutorial level with its own heroes and steps.
	void BootIntoTheTutorial()
	{
		// Booting without a uuid starts a new player, which leads straight into the tutorial
		// battle.
		Boot.Start(DataPath, server);
		ClientSetting.Instance.InitialUUID = -1;
		RunUntil(() => Application.loadedLevelName == "GamePlay" && Manager != null && Manager.GameState == GameStateEnum.TeamPositioning, 300f);
		// The new player is taken as the last one in the server's player list.
		onServer = server.State.Players.Values.Last();
		EngineHost.Run(2f);
	}

	/// <summary>
	/// Fails the test whenever the tutorial controller is not in the scene.
	/// </summary>
	static GameplayTutorialController Tutorial { get { return Shown<GameplayTutorialController>(); } }

	[Fact]
	public void TheTutorialLevelTeachesTheDragAndTheFightAndFinishesItsLesson()
	{
		BootIntoTheTutorial();
		// The first step is a message, which is moved past with Yes.
		Assert.Equal(GameplayTutorialAction.ActionType.Message, Tutorial.Action.type);
		Answer(true);
		Assert.Equal(GameplayTutorialAction.ActionType.Drag, Tutorial.Action.type);
		TeamBoardController board = Manager.teamController.Board;
		UnitSlot from = board.GetSlot(Tutorial.Action.GetCorrectedSrc()), to = board.GetSlot(Tutorial.Action.GetCorrectedDest());
		// The step's hero is set in front of the wave's only enemy.
		Assert.Same(to, SlotFacing(Manager.waveController.GetCurrentWave().GetOpponentUnits().Single()));
		PlayerCharacterUnit hero = (PlayerCharacterUnit)from.ContentUnit;

		Drag(from, to);
		Assert.Same(hero, to.ContentUnit);
		Assert.Equal(GameplayTutorialAction.ActionType.StartFight, Tutorial.Action.type);
		// The fight button is lifted above the tutorial's cover; its copy starts the fight.
		Button fight = ApiHandleService<TutorialService>.Instance.GetDialogSet().GetComponentsInChildren<Button>().First(b => b.name.StartsWith("AttackButton"));
		Tap(fight);
		// The state leaves positioning as soon as the copy is tapped.
		Assert.NotEqual(GameStateEnum.TeamPositioning, Manager.GameState);
		// Action is checked for null before its type while the tutorial moves between steps.
		RunUntil(() => Tutorial.Action != null && Tutorial.Action.type == GameplayTutorialAction.ActionType.WaitForEnding, 60f);
		Assert.True(Manager.resolver.damage > 0);

		// The rest of the level is the player's own; the tutorial waits for the win.
		Shown<AutoCombatUIManager>().ChangeCombatMode();
		RunUntil(() => Manager.GameState == GameStateEnum.GameEnded, 1200f);
		Assert.True(Manager.IsPlayerWin);
		// The finished lesson and one play of the tutorial level are recorded on the server.
		Assert.Contains("tutorial_1", onServer.lessons);
		Assert.Equal(1, State.Int(onServer.playedLevels["tutorial_1"], "play_count"));
	}

	[Fact]
	public void TheTutorialsDragStepMovesOnlyItsOwnHero()
	{
		BootIntoTheTutorial();
		Answer(true);
		TeamBoardController board = Manager.teamController.Board;
		UnitSlot from = board.GetSlot(Tutorial.Action.GetCorrectedSrc()), to = board.GetSlot(Tutorial.Action.GetCorrectedDest());
		// Any hero other than the one the step names.
		PlayerCharacterUnit other = Manager.teamController.teamUnits.First(u => u.GetMainSlot() != from);
		UnitSlot otherSlot = other.GetMainSlot();

		// The hero is dragged to the step's own target slot.
		Drag(otherSlot, to);

		// The drag is refused: the hero stays put, the step does not advance, and the attack
		// button stays disabled.
		Assert.Same(other, otherSlot.ContentUnit);
		Assert.Equal(GameplayTutorialAction.ActionType.Drag, Tutorial.Action.type);
		Assert.False(GameObject.Find("AttackButton").GetComponent<Button>().interactable);
	}
	#endregion
}
