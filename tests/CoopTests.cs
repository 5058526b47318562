using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TouchScreen;

[Collection("Engine")]
public class CoopTests : IDisposable
{
	static readonly string DataPath = TestData.Folder;

	readonly GameServer server;

	public CoopTests()
	{
		server = TestData.NewStart();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	// Join Room on a one-level special event: the room another player made is in the list, and
	// after team selection both the room screen and that player see two members.
	[Fact]
	public void JoiningARoomAnotherPlayerMadeShowsBothMembers()
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		Boot.Start(DataPath, server, uuid);
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);
		Tap("SpecialEventsButton");
		Tap("DarkSpecialEventsDialog/list/DarkEventItem(Clone)[0]");

		Player other;
		lock (server.State.Lock) other = server.State.NewPlayer(null);
		GameServerStub.Item leader = other.items.First(i => i.isCharacter);
		LevelVO level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();
		string room = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(level.id, level.difficulty);
		using (LobbyClient client = new LobbyClient(server.LobbyPort, other))
		{
			JsonObject character = new JsonObject { ["cms_id"] = leader.cms, ["iuid"] = leader.iuid, ["level"] = leader.level };
			client.Emit("create_lobby", new JsonObject { ["r"] = room, ["l"] = character.DeepClone(), ["c"] = new JsonArray(character) });
			Assert.NotNull(client.Await("created_lobby"));

			Tap("DarkCoopGameTypeDialog/joinButton");
			RunUntil(() => Find("LobbyListDialog/list/LobbyUIEntry(Clone)") != null);
			Assert.Equal(other.username, Find("LobbyUIEntry(Clone)/playerNameText").GetComponent<Text>().text);
			Tap("LobbyListDialog/list/LobbyUIEntry(Clone)");
			Tap("TeamSelectDialog/proceedButton");
			RunUntil(() => Find("LobbyDialog/memberCount") != null);

			Assert.Equal("2/5", Find("LobbyDialog/memberCount").GetComponent<Text>().text);
			JsonNode joined = client.Await("joined_lobby");
			Assert.Equal(2, (int)joined["c"]);
			Assert.True(joined["m"].AsObject().ContainsKey(uuid.ToString()));
		}
	}

	// A second player on the lobby socket, speaking socket.io's text frames as the server does.
	sealed class LobbyClient : IDisposable
	{
		readonly System.Net.WebSockets.ClientWebSocket socket = new System.Net.WebSockets.ClientWebSocket();
		readonly BlockingCollection<JsonArray> received = new BlockingCollection<JsonArray>();

		public LobbyClient(int port, Player player)
		{
			socket.ConnectAsync(new Uri(string.Format("ws://127.0.0.1:{0}/socket.io/?EIO=3&transport=websocket&uuid={1}&name={2}&token={3}", port, player.uuid, player.username, player.access_token)), System.Threading.CancellationToken.None).Wait();
			new System.Threading.Thread(() => {
				byte[] buffer = new byte[65536];
				try
				{
					while (socket.State == System.Net.WebSockets.WebSocketState.Open)
					{
						System.Net.WebSockets.WebSocketReceiveResult r = socket.ReceiveAsync(new ArraySegment<byte>(buffer), System.Threading.CancellationToken.None).Result;
						string data = System.Text.Encoding.UTF8.GetString(buffer, 0, r.Count);
						if (data.StartsWith("42")) received.Add((JsonArray)JsonNode.Parse(data.Substring(2)));
					}
				}
				catch (AggregateException) { }
			}) { IsBackground = true }.Start();
		}

		public void Emit(string name, JsonNode data)
		{
			byte[] frame = System.Text.Encoding.UTF8.GetBytes("42" + new JsonArray(name, data).ToJsonString());
			socket.SendAsync(new ArraySegment<byte>(frame), System.Net.WebSockets.WebSocketMessageType.Text, true, System.Threading.CancellationToken.None).Wait();
		}

		public JsonNode Await(string name)
		{
			JsonArray packet;
			while (received.TryTake(out packet, TimeSpan.FromSeconds(10)))
				if ((string)packet[0] == name) return packet[1];
			return null;
		}

		public void Dispose()
		{
			socket.Abort();
		}
	}
}
