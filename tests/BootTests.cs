using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using GameServerStub;
using UnityEngine;
using Xunit;
using static TouchScreen;

// The engine stand-in is one per process: tests that run it take turns.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

// The boot through the host's scenes and the game's own loaders, against the stand-in servers.
[Collection("Engine")]
public class BootTests : IDisposable
{
	static readonly string DataPath = TestData.Folder;

	readonly GameServer server;

	public BootTests()
	{
		server = TestData.NewStart();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	[Fact]
	public void NewPlayerGoesToTheTutorialLevel()
	{
		Boot.Start(DataPath, server);
		// -1 is written after Boot.Start but before RunUntilScene runs any frame; with it the test
		// expects a new user on the server who is sent to tutorial_1.
		ClientSetting.Instance.InitialUUID = -1;
		RunUntilScene("GamePlay");

		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal("tutorial_1", ApiHandleService<LevelService>.Instance.playLevelId);
		Assert.True(ApiHandleService<PlayerService>.Instance.player.user.new_user);
	}

	[Fact]
	public void ABootWithTheServerUnreachableShowsOneConnectionLostDialog()
	{
		Boot.Start(DataPath, server);
		// The server stops before any frame runs, so the boot's requests find no server;
		// Assert.Single with the active-dialog filter then checks that thirty simulated seconds of
		// failures leave exactly one Connection Lost dialog, not one per failed request.
		server.Dispose();
		EngineHost.Run(30f);

		LondonRibbonDialog lost = Assert.Single(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.gameObject.activeInHierarchy);
		Assert.Equal("Connection Lost", lost.content.text);
	}

	// Plays what the tutorial asks for, step by step: its conversations, the in-battle steps, the
	// lessons' buttons (the copies with the arrow), the rest of each battle on auto, and the screens
	// after a win, until the server holds the last lesson.
	[Fact]
	public void ANewPlayerPlaysTheWholeTutorialToTheWorldMap()
	{
		Boot.Start(DataPath, server);
		ClientSetting.Instance.InitialUUID = -1;
		RunUntilScene("GamePlay");
		GameServerStub.Player p = server.State.Players.Values.Last();
		List<string> saved = new List<string>();
		// At most 400 steps of two simulated seconds each. Every step takes at most one action,
		// the first that applies in the else-if order below, and the loop stops as soon as the
		// server records finish_tutorial.
		for (int step = 0; step < 400 && !p.lessons.Contains("finish_tutorial"); step++)
		{
			EngineHost.Run(2f);
			// Appends only the lessons that are new since the last step, sorted among themselves,
			// so saved keeps the server's order up to one step; for example, finish_tutorial and
			// set_teammate saved within the same two seconds go in that order.
			saved.AddRange(p.lessons.Except(saved).OrderBy(l => l));
			GameplayTutorialController battle = UnityEngine.Object.FindObjectOfType<GameplayTutorialController>();
			GameplayTutorialAction action = battle == null ? null : battle.Action;
			TutorialDialogSet set = ApiHandleService<TutorialService>.Instance.tutorialDialogSet;
			Transform arrow = set == null ? null : set.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "ArrowTutorial(Clone)" && t.gameObject.activeInHierarchy);
			LondonRibbonDialog lesson = set == null ? null : set.GetComponentsInChildren<LondonRibbonDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
			// Checked on every step before any tap, so two lesson boxes shown at once fail the
			// test at the step where they appear.
			Assert.False(set != null && set.GetComponentsInChildren<LondonRibbonDialog>().Count(d => d.gameObject.activeInHierarchy) > 1, "two lesson boxes at once");
			ConversationController talk = UnityEngine.Object.FindObjectOfType<ConversationController>();
			LondonLevelCompletedDialog completed = UnityEngine.Object.FindObjectOfType<LondonLevelCompletedDialog>();
			LondonRibbonDialog ribbon = UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>().LastOrDefault(d => d.gameObject.activeInHierarchy);
			if (talk != null) Tap(talk.GetComponentInChildren<UnityEngine.UI.Button>());
			else if (action != null && action.type == GameplayTutorialAction.ActionType.Drag)
			{
				TeamBoardController board = battle.team.Board;
				Program.Drag(board.GetSlot(action.GetCorrectedSrc()).gameObject, board.GetSlot(action.GetCorrectedDest()).gameObject);
			}
			else if (arrow != null) Tap(arrow.parent.gameObject);
			else if (lesson != null && lesson.yesButton.gameObject.activeInHierarchy) Tap(lesson.yesButton);
			else if (Application.loadedLevelName == "GamePlay" && (action == null || action.type == GameplayTutorialAction.ActionType.WaitForEnding) && AutoCombatUIManager.Instance.combatMode == AutoCombatUIManager.CombatMode.Manual)
				AutoCombatUIManager.Instance.ChangeCombatMode();
			else if (ribbon != null && Application.loadedLevelName == "GamePlay") Tap(ribbon.yesButton);
			else if (completed != null && completed.clickToCloseText.enabled) Tap(completed.dialogBlocker);
			else if (Application.loadedLevelName == "Gacha") EngineHost.Click(Find("GachaUI/tapToContinue"));
		}
		// Picks up lessons saved during the last step, after which the loop ended.
		saved.AddRange(p.lessons.Except(saved).OrderBy(l => l));

		Assert.Equal(new[] { "tutorial_1", "select_equipment", "select_equipment_button", "select_equipment_close_dialog", "play_game", "character_upgrade_upgrade", "character_evolve", "character_upgrade", "character_upgrade_exit", "gacha_char_tutorial", "finish_tutorial", "set_teammate" }, saved);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// The upgrade lessons fed the tutorial level's drops to the Knight, which then evolved.
		Assert.Contains(p.items, i => i.cms == "F1-12" && i.amount > 0);
		// The lesson ends at the team's cards: the player picks the one the summoned hero replaces
		// and closes the heroes, which saves the team.
		EngineHost.Run(2f);
		Tap("frontUIContainer/CharacterButton(Clone)[2]");
		Tap("LondonSimpleDarkDialog/closeButton");
		// Single throws unless the team entry's iuid names exactly one item; that item's cms must
		// be the one the server's TUTORIAL_SELECT_TEAMMATE config names.
		Assert.Contains(p.teams[0]["characters"].AsArray(), c => p.items.Single(i => i.iuid == (string)c["iuid"]).cms == server.State.ConfigString("TUTORIAL_SELECT_TEAMMATE", null));
	}

	[Fact]
	public void PlayerWithTutorialDoneGoesToTheWorldMapWithTheirData()
	{
		// The server's record is edited before Boot.Start, so the client's first load reads 1234
		// coins and 250 exp, and the assertions compare what the client shows with that record.
		int uuid = Boot.PlayerWithTutorialDone(server);
		GameServerStub.Player onServer = server.State.Players[uuid];
		onServer.soft1 = 1234;
		onServer.exp = 250;
		Boot.Start(DataPath, server, uuid);
		RunUntilScene("WorldMap");
		EngineHost.Run(1f);

		Assert.Equal("WorldMap", Application.loadedLevelName);
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		Assert.Equal(uuid, player.user.uuid);
		Assert.Equal(onServer.username, player.user.username);
		Assert.Equal(1234, player.balance.SoftCurrency1);
		Assert.Equal(onServer.items.Count(i => i.isCharacter), player.characters.Count);
		// The shown level must equal what the client's own level table gives for 250 exp, so the
		// test does not fix the level number.
		Assert.Equal(UserService.Instance.GetUserLevelVOByExp(250).user_level.ToString(), GameObject.Find("/UserLevel/userLevel").GetComponent<UnityEngine.UI.Text>().text);
	}
}
