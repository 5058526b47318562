using System;
using System.IO;
using System.Linq;
using GameHost;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Gacha, purchases, exchange, offers, promotions, milestones, daily reward, inbox, achievements and
// special events, driven from the world map as the UI drives them, against the stand-in servers.
[Collection("Engine")]
public class EconomyTests : IDisposable
{
	static readonly string DataPath = Path.Combine(Path.GetTempPath(), "london-economy-tests");
	static readonly string[] LocalFiles = { "pending_transaction", "offers_progress", "promoService", "Notifications", "SpecialEventsBadge", "RateUsDialog" };

	readonly GameServer server;

	public EconomyTests()
	{
		EngineHost.Reset();
		ServerSettings settings = Boot.ServerSettings();
		settings.httpPort = settings.chatPort = settings.lobbyPort = 0;
		server = GameServer.Start(settings);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	GameServerStub.Player BootToWorldMap(Action<GameServerStub.Player> setUp = null)
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		GameServerStub.Player p = server.State.Players[uuid];
		if (setUp != null) setUp(p);
		Boot.Start(DataPath, server, uuid);
		foreach (string file in LocalFiles) File.Delete(Util.GetDataPath(file));
		for (int second = 0; second < 300 && Application.loadedLevelName != "WorldMap"; second++) EngineHost.Run(1f);
		EngineHost.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		CloseDialogs();
		return p;
	}

	static UIManager UI { get { return GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>(); } }

	static PlayerRO Player { get { return ApiHandleService<PlayerService>.Instance.player; } }

	static T Open<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
	}

	static void CloseDialogs()
	{
		foreach (InfinityDialogAbstractClass dialog in UnityEngine.Object.FindObjectsOfType<InfinityDialogAbstractClass>().Where(d => d.gameObject.activeInHierarchy))
			dialog.CloseAllDialogs();
		EngineHost.Run(1f);
	}

	static void Tap(Component c)
	{
		Assert.True(EngineHost.Click(c.gameObject), "nothing to tap at " + c.name);
		EngineHost.Run(1f);
	}

	static void TapScreen()
	{
		EngineHost.Click(GameObject.Find("GachaUI"));
		EngineHost.Run(1f);
	}

	#region Gacha
	static LondonSummonConfirmDialog ConfirmSummon(string eventId, bool multiple)
	{
		UI.ShowGachaEvents();
		EngineHost.Run(1f);
		GachaEventItem item = Open<LondonGachaEventsDialog>().list.GetComponentsInChildren<GachaEventItem>().First(i => i.gachaEventID == eventId);
		Tap(multiple ? item.multipleGachaButton.button : item.singleGachaButton.button);
		return Open<LondonSummonConfirmDialog>();
	}

	[Fact]
	public void SummonPaysTheEventPriceAndRevealsTheNewCharacterThenReturnsToTheMap()
	{
		GameServerStub.Player p = BootToWorldMap();
		int characters = p.items.Count(i => i.isCharacter);

		Tap(ConfirmSummon("gacha_char_normal", false).confirmButton.GetComponent<Button>());
		EngineHost.Run(2f);

		Assert.Equal("Gacha", Application.loadedLevelName);
		Assert.Equal(100 - 30, p.hard);
		Assert.Equal(characters + 1, p.items.Count(i => i.isCharacter));
		PlayerCharacterRO reward = Assert.Single(ApiHandleService<GachaService>.Instance.rewardCharacters);
		Assert.Contains(reward.characterInfo.id, new[] { "F2-11", "F4-11" });
		Assert.Equal(70, Player.balance.HardCurrency);
		Assert.Contains(Player.characters, c => c.iuid == reward.iuid);
		Assert.Equal(reward.characterInfo.Name, GameObject.Find("GachaUI/name").GetComponent<Text>().text);

		TapScreen();
		TapScreen();
		EngineHost.Run(3f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}
	#endregion
}
