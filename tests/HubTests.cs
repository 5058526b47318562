/*
 * Drives the game client through an in-process engine host against a local game server and checks
 * what a player sees and changes from the world map. xUnit makes a new class instance per test, so
 * the constructor gives each test its own server, and Dispose resets the engine and disposes that
 * server afterwards. Most tests call BootToWorldMap, which creates a player, lets the test edit
 * that player on the server, restarts the client and waits for the WorldMap scene. Tests then tap
 * scene objects by path through Tap, find the resulting dialog with Shown, and assert on both the
 * client's services and the server's player record.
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

// The world map hub and what the loader's services do around it: settings, languages, the exit,
// stamina, rate-us and profile dialogs, the world-map tutorial, lost connections and sessions,
// against the stand-in servers.
[Collection("Engine")]
public class HubTests : IDisposable
{
	/// <summary>
	/// Content folder handed to Boot.Start on every client restart.
	/// </summary>
	static readonly string DataPath = TestData.Folder;

	/// <summary>
	/// Owned by this test instance; some tests dispose it early to make the client's next request
	/// fail.
	/// </summary>
	readonly GameServer server;

	public HubTests()
	{
		server = TestData.NewStart();
	}

	public void Dispose()
	{
		// The engine is reset before the server goes away, so no state carries into the next test
		// of the collection.
		EngineHost.Reset();
		server.Dispose();
	}

	#region Helpers
	// Boots a player who has finished the tutorial (setUp may change them on the server first) to
	// the world map, on this device's default settings, with the dialogs that open by themselves closed.
	GameServerStub.Player BootToWorldMap(Action<GameServerStub.Player> setUp = null, bool closeDialogs = true, Action<int> onDevice = null)
	{
		// The server gives out the player's uuid, and the test edits the server's own record for
		// that uuid.
		int uuid = Boot.PlayerWithTutorialDone(server);
		GameServerStub.Player p = server.State.Players[uuid];
		// setUp runs before the restart, so the client loads the edited player rather than a
		// cached one.
		if (setUp != null) setUp(p);
		// A new start of the app: no session yet, the content (and the tutorial's lessons) loaded afresh.
		EngineHost.Reset();
		// With no token the restarted client has to log in again.
		NetworkManager.SessionToken = null;
		Boot.Start(DataPath, server, uuid);
		CMSinfoService.Instance.ResetLoading();
		// English text and both sound channels on, because later assertions compare English
		// strings and toggle mutes from an unmuted start.
		ClientSetting.Instance.SetGameLocale("en_us");
		ClientSetting.Instance.IsMusicMuted = ClientSetting.Instance.IsFxMuted = false;
		ClientSetting.Instance.InitialFacebookID = "";
		// Drops the rate-us record and this uuid's login-day record, so files left by earlier
		// boots do not change which dialogs open.
		File.Delete(Util.GetDataPath("RateUsDialog"));
		File.Delete(Util.GetDataPath("LoginDays" + uuid));
		// Runs after the files are cleared and before the world map loads, so a test can write its
		// own device files, as LastLogin does.
		if (onDevice != null) onDevice(uuid);
		RunUntilScene("WorldMap");
		// The extra two seconds let the dialogs that open on arrival appear before they are
		// checked or closed.
		EngineHost.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// Passing false leaves self-opening dialogs such as rate-us and the tutorial in place for
		// the test to inspect.
		if (closeDialogs)
		{
			DialogManager.Instance.CloseAllDialogs();
			EngineHost.Run(1f);
		}
		return p;
	}

	// The scenes loaded while the action runs, in order.
	static List<string> ScenesLoadedWhile(Action action)
	{
		List<string> scenes = new List<string>();
		// Only the scene name is kept; the root objects are ignored.
		Action<string, IList<GameObject>> loaded = (scene, roots) => scenes.Add(scene);
		EngineHost.SceneRootsCreated += loaded;
		try
		{
			action();
		}
		finally
		{
			// Detached in finally so a failing action does not leave the handler on the shared
			// engine event for later tests.
			EngineHost.SceneRootsCreated -= loaded;
		}
		return scenes;
	}

	/// <summary>
	/// Looked up by tag on every access instead of cached, so it always refers to the currently
	/// loaded scene's UIManager.
	/// </summary>
	static UIManager UI { get { return GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>(); } }

	// The dialog of that type (not a subclass) that is on screen, if any.
	static T Shown<T>() where T : Component
	{
		// An exact type match excludes subclasses, inactive objects are skipped, and the result is
		// null when nothing matches.
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => d.GetType() == typeof(T) && d.gameObject.activeInHierarchy);
	}

	// A tap on the object at that path under the component (a scene root when under is null), then a second of play.
	static void Tap(Component under, string path)
	{
		// Three cases: with under null the path is searched from the scene roots; with an empty
		// path the component's own object is tapped (for example Tap(dialog.yesButton, ""));
		// otherwise the path is resolved under the component.
		Transform t = under == null ? GameObject.Find(path).transform : path == "" ? under.transform : under.transform.Find(path);
		Assert.True(t != null, "nothing at " + path);
		// Click returns false when nothing at that object takes the tap, which fails the test with
		// the path in the message.
		Assert.True(EngineHost.Click(t.gameObject), "nothing to tap at " + path);
		// One second of play lets the tap's dialogs, animations and server calls complete before
		// the next assertion.
		EngineHost.Run(1f);
	}
	#endregion

	#region Settings and languages
	[Fact]
	public void SettingsButtonOpensSettingsWhoseSoundTogglesAreSaved()
	{
		GameServerStub.Player p = BootToWorldMap();

		Tap(null, "SettingsButton");
		LondonDialogSettings settings = Shown<LondonDialogSettings>();
		Assert.NotNull(settings);
		// The settings dialog labels the player with the server-side uuid.
		Assert.Equal("User ID: " + p.uuid, settings.userID.text);

		// Muting both channels lowers both mixer groups to minMixerVolume and clears
		// musicButton.Check.
		Tap(settings, "container/DarkDialogSettings/musicButton");
		Tap(settings, "container/DarkDialogSettings/soundFXButton");
		Assert.True(SoundManager.Instance.IsBgMuted);
		Assert.True(SoundManager.Instance.IsFxMuted);
		Assert.True(ClientSetting.Instance.IsMusicMuted);
		Assert.False(settings.musicButton.Check);
		SoundSetting sound = SoundManager.Instance.GetComponentInChildren<SoundSetting>();
		float volume;
		Assert.True(sound.masterMixer.GetFloat(sound.mixerBgVolumeKey, out volume));
		Assert.Equal(sound.minMixerVolume, volume);
		Assert.True(sound.masterMixer.GetFloat(sound.mixerFxVolumeKey, out volume));
		Assert.Equal(sound.minMixerVolume, volume);

		// A second tap on music unmutes only music: the bg mixer goes back to maxMixerVolume while
		// effects stay muted.
		Tap(settings, "container/DarkDialogSettings/musicButton");
		Assert.False(ClientSetting.Instance.IsMusicMuted);
		Assert.True(ClientSetting.Instance.IsFxMuted);
		Assert.True(settings.musicButton.Check);
		Assert.True(sound.masterMixer.GetFloat(sound.mixerBgVolumeKey, out volume));
		Assert.Equal(sound.maxMixerVolume, volume);
	}

	[Fact]
	public void ChangeNameFromSettingsRenamesThePlayerOnTheServerButNotToAnEmptyName()
	{
		GameServerStub.Player p = BootToWorldMap();
		string oldName = p.username;
		Tap(null, "SettingsButton");
		Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/changeNameButton");
		LondonChangeNameDialog dialog = Shown<LondonChangeNameDialog>();
		Assert.Equal(oldName, dialog.nameInput.text);

		// A name of blank spaces is refused: the server name stays unchanged and the dialog stays
		// open.
		Assert.True(EngineHost.Type(dialog.nameInput.gameObject, "   "));
		Tap(dialog.yesButton, "");
		Assert.Equal(oldName, p.username);
		Assert.NotNull(Shown<LondonChangeNameDialog>());

		Assert.True(EngineHost.Type(dialog.nameInput.gameObject, "Hero Bob"));
		Tap(dialog.yesButton, "");
		// The extra second covers the server round trip before the rename is checked.
		EngineHost.Run(1f);
		Assert.Equal("Hero Bob", p.username);
		// The client's cached user takes the new name too, and the dialog closes back to settings.
		Assert.Equal("Hero Bob", ApiHandleService<PlayerService>.Instance.player.user.username);
		Assert.Null(Shown<LondonChangeNameDialog>());
		Assert.NotNull(Shown<LondonDialogSettings>());
	}

	[Fact]
	public void FacebookButtonInSettingsLogsInAndOut()
	{
		BootToWorldMap();
		Tap(null, "SettingsButton");
		LondonDialogSettings settings = Shown<LondonDialogSettings>();
		Text label = settings.facebookButton.label;
		Assert.Equal("Connect", label.text);

		Tap(settings, "container/DarkDialogSettings/facebookButton");
		// Two more seconds let the login finish before the label and the background are checked.
		EngineHost.Run(2f);
		Assert.True(settings.controller.IsFacebookLoggedIn);
		Assert.Equal("Log out", label.text);
		Assert.True(settings.dialogSet.dialogsBackground.interactable);

		// A second tap logs out and restores the Connect label.
		Tap(settings, "container/DarkDialogSettings/facebookButton");
		Assert.False(settings.controller.IsFacebookLoggedIn);
		Assert.Equal("", ClientSetting.Instance.InitialFacebookID);
		Assert.Equal("Connect", label.text);
	}

	[Fact]
	public void EachSoundToggleShowsItsOwnCheckMark()
	{
		BootToWorldMap();
		Tap(null, "SettingsButton");
		LondonDialogSettings settings = Shown<LondonDialogSettings>();

		Tap(settings, "container/DarkDialogSettings/musicButton");
		// Only the music toggle loses its check mark; the effects toggle keeps its own.
		Assert.False(settings.musicButton.checkMark.activeSelf);
		Assert.True(settings.soundFXButton.checkMark.activeSelf);
	}

	[Fact]
	public void TheAISBuildsSettingsOpenThePromoCodeDialog()
	{
		// The variable is set only around the boot and the tap and is cleared in finally, because
		// the process environment is shared with other tests.
		Environment.SetEnvironmentVariable("AIS_BUILD", "1");
		try
		{
			BootToWorldMap();
			Tap(null, "SettingsButton");
			Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/promoButton");
		}
		finally
		{
			Environment.SetEnvironmentVariable("AIS_BUILD", null);
		}

		// The promo dialog takes the place of settings instead of opening on top of it.
		Assert.NotNull(Shown<LondonAISPromoCodeDialog>());
		Assert.Null(Shown<LondonDialogSettings>());
	}

	[Fact]
	public void ChoosingThaiRestartsTheGameInThai()
	{
		GameServerStub.Player p = BootToWorldMap();
		try
		{
			Tap(null, "SettingsButton");
			Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/languagesButton");
			LondonLanguagesDialog languages = Shown<LondonLanguagesDialog>();
			LanguageItem[] items = languages.list.GetComponentsInChildren<LanguageItem>();
			// Both locales are listed, and the first, the current language, cannot be chosen
			// again.
			Assert.Equal(new[] { "en_US", "th_TH" }, items.Select(i => i.locale));
			Assert.False(items[0].button.interactable);

			Tap(items[1].button, "");
			LondonRibbonDialog confirm = Shown<LondonRibbonDialog>();
			Assert.Equal("Do you want to change language to Thai", confirm.content.text);
			Tap(confirm.yesButton, "");
			// Confirming restarts the client through GameLoader before it returns to WorldMap.
			RunUntilScene("GameLoader");
			RunUntilScene("WorldMap");
			EngineHost.Run(2f);

			Assert.Equal("WorldMap", Application.loadedLevelName);
			// The restart keeps the same player and switches the current locale.
			Assert.Equal(p.uuid, ApiHandleService<PlayerService>.Instance.player.user.uuid);
			Assert.Equal("th_th", ClientSetting.Instance.GetCurrentLocale());
			// Looked-up words now come from the new locale instead of the English fallbacks.
			Assert.Equal("ตกลง", Util.GetWord("text_button_ok", "OK"));
			Assert.Equal("ขอพลังงาน", Util.GetWord("STAMINA_ASK_TITLE"));
		}
		finally
		{
			// Restored even on failure, since ClientSetting outlives this test.
			ClientSetting.Instance.SetGameLocale("en_us");
		}
	}

	[Fact]
	public void ResetIdStartsOverAsANewPlayerInTheTutorial()
	{
		GameServerStub.Player p = BootToWorldMap();
		Tap(null, "SettingsButton");
		// Reset ID creates a new player: a different uuid flagged new_user, saved as InitialUUID,
		// starting in the GamePlay scene.
		Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/resetIDButton");
		RunUntilScene("GamePlay");

		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.NotEqual(p.uuid, ApiHandleService<PlayerService>.Instance.player.user.uuid);
		Assert.True(ApiHandleService<PlayerService>.Instance.player.user.new_user);
		Assert.Equal(ApiHandleService<PlayerService>.Instance.player.user.uuid, ClientSetting.Instance.InitialUUID);
	}
	#endregion

	#region Lost connection and session
	[Fact]
	public void LostConnectionShowsConnectionLostAndOkRestartsTheGame()
	{
		BootToWorldMap();
		// Opens settings directly instead of through the map button.
		UI.ShowSettings();
		EngineHost.Run(1f);
		Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/changeNameButton");
		LondonChangeNameDialog rename = Shown<LondonChangeNameDialog>();
		EngineHost.Type(rename.nameInput.gameObject, "Offline");
		// The server is disposed before the rename, so that request cannot reach it.
		server.Dispose();
		Tap(rename.yesButton, "");
		EngineHost.Run(2f);

		LondonRibbonDialog lost = Shown<LondonRibbonDialog>();
		Assert.Equal("Connection Lost", lost.content.text);
		// A non-interactable background means the notice cannot be dismissed by tapping beside it.
		Assert.False(lost.dialogSet.dialogsBackground.interactable);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// OK restarts from PreGameLoader, clears the session token, and drops the open rename
		// dialog.
		List<string> scenes = ScenesLoadedWhile(() => Tap(lost.yesButton, ""));

		Assert.Equal("PreGameLoader", scenes.First());
		Assert.Null(NetworkManager.SessionToken);
		Assert.Null(Shown<LondonChangeNameDialog>());
	}

	[Fact]
	public void ExpiredSessionRestartsAndLogsInAgain()
	{
		GameServerStub.Player p = BootToWorldMap();
		// The server ends the session the device holds: its token is no longer the player's.
		p.access_token = "renewed";
		UI.ShowSettings();
		EngineHost.Run(1f);
		Tap(Shown<LondonDialogSettings>(), "container/DarkDialogSettings/changeNameButton");
		LondonChangeNameDialog rename = Shown<LondonChangeNameDialog>();
		EngineHost.Type(rename.nameInput.gameObject, "Late");
		// The rename is sent with the old token; the client restarts through all three scenes,
		// logs in again and receives the server's current token.
		List<string> scenes = ScenesLoadedWhile(() =>
		{
			Tap(rename.yesButton, "");
			RunUntilScene("WorldMap");
		});

		Assert.Equal(new[] { "PreGameLoader", "GameLoader", "WorldMap" }, scenes);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.Equal(p.uuid, ApiHandleService<PlayerService>.Instance.player.user.uuid);
		Assert.Equal("renewed", NetworkManager.SessionToken);
		// The rename is not sent again after the new login, so the server name is unchanged.
		Assert.NotEqual("Late", p.username);
	}
	#endregion

	#region World map
	[Fact]
	public void EveryMenuButtonOpensItsDialog()
	{
		// Stamina below full makes the stamina button open the refill dialog rather than the
		// full-energy notice.
		BootToWorldMap(p => server.State.SetStamina(p, 3));
		// Gems and coins both lead to the same purchase dialog.
		var buttons = new[] {
			Tuple.Create("SettingsButton", typeof(LondonDialogSettings)),
			Tuple.Create("charactersButton", typeof(LondonCharacterInventoryDialog)),
			Tuple.Create("EquipmentButton", typeof(LondonEquipmentInventoryDialog)),
			Tuple.Create("gachaButton", typeof(LondonGachaEventsDialog)),
			Tuple.Create("AchievementsButton", typeof(AchievementsDialog)),
			Tuple.Create("InboxButton", typeof(LondonInboxDialog)),
			Tuple.Create("SpecialEventsButton", typeof(LondonSpecialEventsDialog)),
			Tuple.Create("DailyRewardButton", typeof(LondonDailyRewardDialog)),
			Tuple.Create("PromotionPackButton", typeof(PromotionPackDialog)),
			Tuple.Create("MilestoneButton", typeof(TopupMilestoneDialog)),
			Tuple.Create("GemsButton", typeof(LondonIAPDialog)),
			Tuple.Create("CoinsButton", typeof(LondonIAPDialog)),
			Tuple.Create("StaminaButton", typeof(LondonStaminaDialog)),
		};
		foreach (var button in buttons)
		{
			Tap(null, button.Item1);
			// Matches against the runtime Type held in the tuple, which Shown<T> cannot take, so
			// the exact-type check is written out here.
			Assert.True(UnityEngine.Object.FindObjectsOfType<InfinityDialogAbstractClass>().Any(d => d.GetType() == button.Item2 && d.gameObject.activeInHierarchy), button.Item1 + " opens no " + button.Item2.Name);
			// Closing everything between taps starts each button from the bare map.
			DialogManager.Instance.CloseAllDialogs();
			EngineHost.Run(1f);
		}
	}

	static LondonRibbonDialog ExitDialog()
	{
		// Ribbon dialogs carry several messages (lost connection, language confirmation), so the
		// exit dialog is identified by its text.
		return UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy && d.content.text == "Are you sure you want to quit?");
	}

	[Fact]
	public void BackKeyOpensTheExitDialogOnlyOnceTheTutorialIsDone()
	{
		// Without finish_tutorial the back key does nothing on the map.
		BootToWorldMap(p => p.lessons.Remove("finish_tutorial"));
		PressBack();
		Assert.Null(ExitDialog());

		// Once the tutorial is skipped, back opens the exit dialog, a second back closes it, No
		// closes it without quitting, and only Yes requests a quit.
		ApiHandleService<TutorialService>.Instance.SkipWholeTutorial();
		PressBack();
		Assert.NotNull(ExitDialog());
		PressBack();
		Assert.Null(ExitDialog());
		PressBack();
		Tap(ExitDialog().noButton, "");
		Assert.Null(ExitDialog());
		Assert.False(Application.QuitRequested);

		PressBack();
		Tap(ExitDialog().yesButton, "");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void StaminaButtonOffersARefillUnlessStaminaIsFull()
	{
		GameServerStub.Player p = BootToWorldMap(player => server.State.SetStamina(player, 3));
		Tap(null, "StaminaButton");
		LondonStaminaDialog refill = Shown<LondonStaminaDialog>();
		Assert.NotNull(refill);
		ImageDialogButton gems = refill.buttonsContainer.GetComponentInChildren<ImageDialogButton>();
		// The gem button shows the configured refill price, and the plain yes button is hidden.
		Assert.Equal(GameConfig.Instance.StaminaRefillPrice.ToString(), gems.title.text);
		Assert.False(refill.yesButton.gameObject.activeSelf);
		DialogManager.Instance.CloseAllDialogs();
		EngineHost.Run(1f);

		// Both the server record and the client's cached user are set to the maximum so the two
		// agree.
		server.State.SetStamina(p, server.State.MaxStamina(p));
		ApiHandleService<PlayerService>.Instance.player.user.stamina = server.State.MaxStamina(p);
		Tap(null, "StaminaButton");
		Assert.Null(Shown<LondonStaminaDialog>());
		// At full stamina a Full Energy notice replaces the refill dialog.
		Assert.Equal("Full Energy", Shown<LondonRibbonYesDialog>().title.text);
	}

	[Fact]
	public void RateUsShowsFromMapLevelFourAndLaterPutsItOff()
	{
		BootToWorldMap(p =>
		{
			// Three played levels put the current level at 4, the point where rate-us opens by
			// itself.
			foreach (string level in new[] { "1-1", "1-2", "1-3" }) p.playedLevels[level] = State.PlayedLevel(level, 100, 1);
		}, false);
		Assert.Equal(4, ApiHandleService<LevelService>.Instance.CurrentLevel);
		LondonRateUsDialog rateUs = Shown<LondonRateUsDialog>();
		Assert.NotNull(rateUs);
		// The rate-us dialog cannot be dismissed by tapping its background.
		Assert.False(rateUs.dialogSet.dialogsBackground.interactable);

		// Later closes it and stops it returning, but does not mark it as shown.
		Tap(rateUs.laterButton, "");
		Assert.Null(Shown<LondonRateUsDialog>());
		Assert.False(ApiHandleService<PlayerService>.Instance.ShouldShowRateUsDialog());
		Assert.False(ApiHandleService<PlayerService>.Instance.RateUsDailogShown);

		// Reopened by hand, Rate marks it as shown.
		UI.ShowRateUsDialog();
		EngineHost.Run(1f);
		Tap(Shown<LondonRateUsDialog>().rateButton, "");
		Assert.True(ApiHandleService<PlayerService>.Instance.RateUsDailogShown);
	}

	[Fact]
	public void RateUsStaysAwayBelowMapLevelFour()
	{
		// One played level gives current level 2, and no rate-us opens.
		BootToWorldMap(p => p.playedLevels["1-1"] = State.PlayedLevel("1-1", 100, 1), false);
		Assert.Equal(2, ApiHandleService<LevelService>.Instance.CurrentLevel);
		Assert.Null(Shown<LondonRateUsDialog>());
	}
	#endregion

	#region Profile
	[Fact]
	public void OtherPlayersProfileShowsTheirNameLevelAndHeroes()
	{
		BootToWorldMap();
		GameServerStub.Player other;
		// The server's lock is held while the new player is created and edited, so the server
		// never reads it half-built.
		lock (server.State.Lock)
		{
			other = server.State.NewPlayer("Rival");
			other.exp = 250;
		}
		UI.OpenProfile(other.uuid);
		EngineHost.Run(2f);

		LondonProfileDialog profile = Shown<LondonProfileDialog>();
		Assert.Equal("Rival", profile.userName.text);
		// The expected level text comes from the same exp-to-level lookup the client uses, not a
		// fixed number.
		Assert.Equal("Level " + UserService.Instance.GetUserLevelVOByExp(250).user_level, profile.userLevel.text);
		// One button per character item the player owns, and exactly one in the leader slot.
		Assert.Equal(other.items.Count(i => i.isCharacter), profile.characterList.GetComponentsInChildren<CharacterButton>().Length);
		Assert.Single(profile.leaderContainer.GetComponentsInChildren<CharacterButton>());
	}

	[Fact]
	public void ProfileOfAnUnknownPlayerClosesWithANotice()
	{
		BootToWorldMap();
		// The request ends with neither the profile dialog nor the loading modal left on screen.
		UI.OpenProfile(987654);
		EngineHost.Run(2f);

		Assert.Null(Shown<LondonProfileDialog>());
		Assert.Null(Shown<LondonLoaderModal>());
	}
	#endregion

	#region Tutorial
	/// <summary>
	/// Null when no tutorial canvas exists, as after the tutorial is skipped.
	/// </summary>
	static TutorialDialogSet TutorialSet { get { return ApiHandleService<TutorialService>.Instance.tutorialDialogSet; } }

	// The lesson dialog on the tutorial's canvas, if one is shown.
	static LondonRibbonDialog Lesson()
	{
		// Returns null both when there is no tutorial canvas and when no lesson is active on it.
		return TutorialSet == null ? null : TutorialSet.GetComponentsInChildren<LondonRibbonDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
	}

	// Waits for the next lesson, checks its text and taps the copy of the button it points at.
	static void FollowLesson(string text, string copy)
	{
		// Two seconds let the previous step's effects settle and the next lesson appear.
		EngineHost.Run(2f);
		Assert.Equal(text, Lesson().content.text);
		// The lesson's target is a copy of the real button on the tutorial canvas, found by name;
		// each copy must carry the tutorial arrow.
		Transform button = TutorialSet.transform.Find(copy);
		Assert.True(button != null, "no copy " + copy + " for " + text);
		Assert.NotNull(button.Find("ArrowTutorial(Clone)"));
		Tap(button, "");
	}

	// The stage's intro conversation, one speech, tapped away.
	static void SkipConversation()
	{
		// The first conversation controller found; the test fails if none is shown.
		ConversationController talk = UnityEngine.Object.FindObjectOfType<ConversationController>();
		Assert.NotNull(talk);
		Tap(talk, "tapArea");
	}

	[Fact]
	public void WorldMapTutorialLeadsFromTheHeroesButtonThroughEquippingToTheFirstLevel()
	{
		GameServerStub.Player p = BootToWorldMap(player =>
		{
			// Leaving only tutorial_1 done makes the world-map part of the tutorial start after
			// the stage's conversation.
			player.lessons.Clear();
			player.lessons.Add("tutorial_1");
		}, false);
		SkipConversation();
		EngineHost.Run(2f);
		// The blocker is up, so only the copies the lessons point at take taps.
		Assert.True(TutorialSet.tutorialBlocker.tutorialBlocker.activeSelf);

		FollowLesson("Open your characters", "charactersButton(Clone)");
		Assert.NotNull(Shown<LondonCharacterInventoryDialog>());
		FollowLesson("Choose a character", "CharacterButton(Clone)(Clone)");
		FollowLesson("Open the character's menu", "infoButton(Clone)(Clone)");
		Assert.NotNull(Shown<LondonCharacterDialog>());
		FollowLesson("Tap an equipment slot", "CharacterSlotItem(Clone)(Clone)");
		FollowLesson("Tap Equip", "EquipmentButton(Clone)(Clone)");
		// Each completed step is recorded on the server's lesson set as it happens.
		Assert.Contains("select_equipment", p.lessons);
		FollowLesson("Select the item", "button(Clone)");
		Assert.Contains("select_equipment_button", p.lessons);
		// Selecting the item equips it: some character now has a filled equipment slot.
		Assert.Contains(p.items, i => i.isCharacter && i.equipSlots.Values.Any(v => v != null));
		FollowLesson("Close the dialog", "closeButton(Clone)");
		Assert.Contains("select_equipment_close_dialog", p.lessons);

		// A second conversation follows the equipment steps, then the first-level lesson starts.
		SkipConversation();
		EngineHost.Run(2f);
		Assert.Equal("Tap the first level", Lesson().content.text);
	}

	[Fact]
	public void SixTapsOnTheHiddenButtonSkipTheTutorialOnTheServer()
	{
		GameServerStub.Player p = BootToWorldMap(player =>
		{
			player.lessons.Clear();
			player.lessons.Add("tutorial_1");
		}, false);
		SkipConversation();
		EngineHost.Run(2f);
		Transform skip = TutorialSet.skipTutorialButton.transform;
		// After six taps the lesson is still shown and the server has no finish_tutorial.
		for (int tap = 0; tap < 6; tap++) Tap(skip, "");
		Assert.NotNull(Lesson());
		Assert.DoesNotContain("finish_tutorial", p.lessons);

		// The seventh tap finishes the tutorial on the server and on the client.
		Tap(skip, "");
		Assert.Contains("finish_tutorial", p.lessons);
		Assert.True(ApiHandleService<TutorialService>.Instance.IsLessonFinished("finish_tutorial"));
		// Written with == rather than Assert.Null because Unity's == treats a destroyed object as
		// null.
		Assert.True(TutorialSet == null);
	}

	[Fact]
	public void PlayGameLessonPointsAtTheFirstLevel()
	{
		// With play_game and every later lesson removed, play_game is the next lesson to run.
		BootToWorldMap(p => p.lessons.ExceptWith(new[] { "play_game", "character_upgrade", "character_upgrade_upgrade", "character_evolve", "character_upgrade_exit", "gacha_char_tutorial", "set_teammate", "finish_tutorial" }), false);
		SkipConversation();
		EngineHost.Run(2f);

		Assert.Equal("Tap the first level", Lesson().content.text);
		Transform copy = TutorialSet.GetComponentsInChildren<LevelNumber>().Last().transform;
		Tap(copy, "");
		// Tapping the copy selects level 1-1 and advances play_game to its second part (index 1).
		Assert.Equal("1-1", ApiHandleService<LevelService>.Instance.playLevelId);
		Assert.Equal(1, ApiHandleService<TutorialService>.Instance.GetLessonManager("play_game").currentLessonPart);
	}
	#endregion

	#region Login days
	static void LastLogin(int uuid, DateTime day, int consecutive, int total)
	{
		// Uses the same per-uuid file name that BootToWorldMap deletes before its onDevice step.
		string file = "LoginDays" + uuid;
		LocalDataService.Instance.SetValueToFile("last_login_date", day.ToString("yyyy-MM-dd"), file, LocalFileMode.Update);
		LocalDataService.Instance.SetValueToFile("consecutive_login_days", consecutive, file, LocalFileMode.Update);
		LocalDataService.Instance.SetValueToFile("total_login_days", total, file, LocalFileMode.Update);
	}

	[Fact]
	public void LoginTheDayAfterCountsOnTheServerAndAGapStartsTheRunAgain()
	{
		// Last login yesterday with a run of 3 and 10 days in total: this login makes 4 and 11 on
		// the server, and the client's stat shows 11.
		GameServerStub.Player p = BootToWorldMap(null, true, uuid => LastLogin(uuid, DateTime.Now.Date.AddDays(-1), 3, 10));
		Assert.Equal(4, p.consecutive_login_days);
		Assert.Equal(11, p.total_login_days);
		Assert.Equal(11, ApiHandleService<PlayerService>.Instance.player.stat.total_login_days);

		// A second player whose last login was two days ago: the gap restarts the run at 1 while
		// the total still rises from 10 to 11.
		p = BootToWorldMap(null, true, uuid => LastLogin(uuid, DateTime.Now.Date.AddDays(-2), 3, 10));
		Assert.Equal(1, p.consecutive_login_days);
		Assert.Equal(11, p.total_login_days);
	}
	#endregion

	#region Local notifications
	// What the game logs while the action runs.
	static string LogOf(Action action)
	{
		// Console output is redirected to a buffer and restored in finally, even when the action
		// throws.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesRemindersAndEnergyComingBackCancelsThem()
	{
		BootToWorldMap(p => server.State.SetStamina(p, 3));

		string paused = LogOf(() => EngineHost.Pause(true));
		// Repeated log lines are merged, leaving three distinct reminders, exactly one of them for
		// energy.
		string[] scheduled = paused.Split('\n').Where(l => l.StartsWith("LocalNotification >> scheduled")).Distinct().ToArray();
		Assert.Equal(3, scheduled.Length);
		Assert.Single(scheduled, l => l.EndsWith("Energy is refilled"));
		DateTime full = ApiHandleService<PlayerService>.Instance.player.user.FullStaminaDateTime;
		// At stamina 3 the refill lies more than a minute ahead, so the energy reminder is set for
		// a future time.
		Assert.True(full > DateTime.Now.AddMinutes(1));

		string resumed = LogOf(() => EngineHost.Pause(false));
		// Resuming cancels the three reminders one by one; lines for a cancel-all are not counted.
		Assert.Equal(3, resumed.Split('\n').Count(l => l.StartsWith("LocalNotification >> cancelled") && !l.Contains("all")));
	}
	#endregion

	#region Sound
	[Fact]
	public void EachSceneLoadPlaysThatScenesMusic()
	{
		BootToWorldMap();
		SoundSetting sound = SoundManager.Instance.GetComponentInChildren<SoundSetting>();
		// The music object holds several sources; exactly one plays the world-map track.
		AudioSource[] music = sound.bgSource.GetComponents<AudioSource>();
		Assert.Equal("bg_worldmap", music.Single(m => m.isPlaying).clip.name);

		UI.OpenGachaScene();
		RunUntilScene("Gacha");
		EngineHost.Run(1f);
		// Only sources that have a clip are counted, and the single one playing must be the gacha
		// track.
		Assert.Equal("bg_gacha", music.Single(m => m.isPlaying && m.clip != null).clip.name);
	}
	#endregion

	#region Screen transitions
	[Fact]
	public void FadeInCoversTheScreenThenCallsBackAndALoadedSceneFadesOut()
	{
		BootToWorldMap();
		TransitionController transition = TransitionController.Instance;
		Animator animator = transition.GetComponentInChildren<Animator>();
		Assert.True(transition.IsCleared());

		bool covered = false;
		// The fade-in starts at once, but its callback fires only after the animation, between 1
		// and 2.5 seconds.
		transition.PlayFadeIn(sender => covered = true);
		Assert.False(transition.IsCleared());
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("UiCloudsFadeIn"));
		EngineHost.Run(1f);
		Assert.False(covered);
		EngineHost.Run(1.5f);
		Assert.True(covered);

		int fadedOut = 0;
		transition.OnFadeOutCompletedEvent += sender => fadedOut++;
		// Loading a scene clears the cover straight away and plays the fade-out; its completed
		// event fires once, between 1 and 2.5 seconds.
		UI.OpenWorldMapScene();
		EngineHost.Run(1f);
		Assert.True(transition.IsCleared());
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("UiCloudsFadeOut"));
		Assert.Equal(0, fadedOut);
		EngineHost.Run(1.5f);
		Assert.Equal(1, fadedOut);
	}
	#endregion

	#region Queued modals
	// The message of the modal dialog on screen, then a tap on its button of that name.
	static string Answer(string button)
	{
		// Single fails if two modal dialogs are active together, which is how one-at-a-time is
		// checked.
		DialogClass shown = UnityEngine.Object.FindObjectsOfType<DialogClass>().Single(d => d.gameObject.activeInHierarchy);
		string message = shown.transform.Find("messageDialog").GetComponent<Text>().text;
		Tap(shown, button);
		return message;
	}

	[Fact]
	public void QueuedModalsShowOneAtATimeTopQueueFirst()
	{
		BootToWorldMap();
		// Each set runs its own chain of dialogs and is destroyed when the chain ends.
		DialogSet1 first = new GameObject("first").AddComponent<DialogSet1>();
		DialogSet1 queued = new GameObject("queued").AddComponent<DialogSet1>();
		DialogSet1 urgent = new GameObject("urgent").AddComponent<DialogSet1>();
		ModalManager.Instance.AddToDefaultQueue(first);
		ModalManager.Instance.AddToDefaultQueue(queued);
		// The first set is already on screen; the top queue puts urgent ahead of queued without
		// interrupting it.
		ModalManager.Instance.AddToTopQueue(urgent);
		Assert.True(ModalManager.Instance.IsDialogOpened);

		// The first set's chain: Start yes, then ok, continue no, ok again, continue yes, then the
		// last message, after which the set is destroyed.
		Assert.Equal("Do you want to Start?", Answer("yesButton"));
		Assert.Equal("Are you ok?", Answer("okButton"));
		Assert.Equal("Do you want to continue?", Answer("noButton"));
		Assert.Equal("Are you ok?", Answer("okButton"));
		Assert.Equal("Do you want to continue?", Answer("yesButton"));
		Assert.Equal("This is a pen.", Answer("okButton"));
		Assert.True(first == null);

		// Answering no to Start ends a chain at once: urgent goes first, then queued, and then no
		// modal remains.
		Assert.Equal("Do you want to Start?", Answer("noButton"));
		Assert.True(urgent == null);
		Assert.True(queued != null);
		Assert.Equal("Do you want to Start?", Answer("noButton"));
		Assert.True(queued == null);
		Assert.False(ModalManager.Instance.IsDialogOpened);
	}
	#endregion
}
