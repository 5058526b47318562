using System;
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
		server.Dispose();
		EngineHost.Run(30f);

		LondonRibbonDialog lost = Assert.Single(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.gameObject.activeInHierarchy);
		Assert.Equal("Connection Lost", lost.content.text);
	}

	[Fact]
	public void PlayerWithTutorialDoneGoesToTheWorldMapWithTheirData()
	{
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
		Assert.Equal(UserService.Instance.GetUserLevelVOByExp(250).user_level.ToString(), GameObject.Find("/UserLevel/userLevel").GetComponent<UnityEngine.UI.Text>().text);
	}
}
