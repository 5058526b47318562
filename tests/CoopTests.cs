using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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

	// A player past the tutorial on the world map, the one-level special event picked: its uuid.
	int OpenTheCoopEvent()
	{
		// Returns the uuid so callers can look for it in what the server sends the other player;
		// the taps assume the first event in the list is the one-level co-op event.
		int uuid = Boot.PlayerWithTutorialDone(server);
		Boot.Start(DataPath, server, uuid);
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);
		Tap("SpecialEventsButton");
		Tap("DarkSpecialEventsDialog/list/DarkEventItem(Clone)[0]");
		return uuid;
	}

	// Join Room on a one-level special event: the room another player made is in the list, and
	// after team selection both the room screen and that player see two members.
	[Fact]
	public void JoiningARoomAnotherPlayerMadeShowsBothMembers()
	{
		int uuid = OpenTheCoopEvent();

		Player other;
		// The server's threads use the same state, so the second player is made under its lock.
		lock (server.State.Lock) other = server.State.NewPlayer(null);
		GameServerStub.Item leader = other.items.First(i => i.isCharacter);
		LevelVO level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();
		// The room id comes from the level this client is playing, so the other player's lobby is
		// listed for the same level and difficulty.
		string room = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(level.id, level.difficulty);
		using (LobbyClient client = new LobbyClient(server.LobbyPort, other))
		{
			JsonObject character = new JsonObject { ["cms_id"] = leader.cms, ["iuid"] = leader.iuid, ["level"] = leader.level };
			// character is placed in the c array, and a JsonNode can have only one parent, so l
			// gets a deep copy; adding the same node twice would throw.
			client.Emit("create_lobby", new JsonObject { ["r"] = room, ["l"] = character.DeepClone(), ["c"] = new JsonArray(character) });
			// Blocks until the server answers created_lobby, skipping other events, so the list is
			// opened only after the room exists.
			Assert.NotNull(client.Await("created_lobby"));

			Tap("DarkCoopGameTypeDialog/joinButton");
			RunUntil(() => Find("LobbyListDialog/list/LobbyUIEntry(Clone)") != null);
			Assert.Equal(other.username, Find("LobbyUIEntry(Clone)/playerNameText").GetComponent<Text>().text);
			Tap("LobbyListDialog/list/LobbyUIEntry(Clone)");
			Tap("TeamSelectDialog/proceedButton");
			RunUntil(() => Find("LobbyDialog/memberCount") != null);

			// Two of five places taken: this player and the one on the lobby socket.
			Assert.Equal("2/5", Find("LobbyDialog/memberCount").GetComponent<Text>().text);
			JsonNode joined = client.Await("joined_lobby");
			// The other player hears of the join: c is the member count and m is keyed by uuid as
			// a string.
			Assert.Equal(2, (int)joined["c"]);
			Assert.True(joined["m"].AsObject().ContainsKey(uuid.ToString()));
		}
	}

	// Two games: this one hosts a room on a one-level special event, a second host process started
	// with --join (the guest) joins it; the owner starts, both reach the level, each turn waits for
	// both players to press attack, and both see the level's result.
	[Fact]
	public void ASecondGameJoinsTheRoomAndBothPlayOneCoopLevel()
	{
		int uuid = OpenTheCoopEvent();
		Tap("DarkCoopGameTypeDialog/createButton");
		Tap("TeamSelectDialog/proceedButton");
		RunUntil(() => Find("LobbyDialog/memberCount") != null);

		// The guest uses the settings file beside the tests with the ports of this test's running
		// servers, so both games reach the same servers.
		JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer.settings.json"))).AsObject();
		settings["httpPort"] = server.HttpPort;
		settings["chatPort"] = server.ChatPort;
		settings["lobbyPort"] = server.LobbyPort;
		settings["networkPort"] = server.Settings.networkPort;
		// Written next to the test data folder; the guest keeps its own data under DataPath-guest,
		// which its constructor empties first.
		string settingsFile = DataPath + "-guest.settings.json";
		File.WriteAllText(settingsFile, settings.ToJsonString());
		using (GuestGame guest = new GuestGame(settingsFile, DataPath + "-guest"))
		{
			guest.Tap("SpecialEventsButton");
			guest.Tap("DarkSpecialEventsDialog/list/DarkEventItem(Clone)[0]");
			guest.Tap("DarkCoopGameTypeDialog/joinButton");
			// Lets the guest run two seconds so the lobby list has loaded before Tap reads its
			// screen.
			guest.Send("wait 2");
			guest.Tap("LobbyListDialog/list/LobbyUIEntry(Clone)");
			guest.Tap("TeamSelectDialog/proceedButton");
			// Runs this game's frames until its room screen counts both players.
			RunUntil(() => Find("LobbyDialog/memberCount").GetComponent<Text>().text == "2/5");
			guest.Send("wait 2");
			Assert.Contains("dialog MultiPlayerLobbyDialog", guest.Screen());
			Tap("LobbyDialog/startButton");

			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			// Up to 240 seconds of real time. Each pass clicks attack on the guest, lets it run
			// two seconds, clicks attack here when the button exists and then runs two simulated
			// seconds here, since a turn waits for both players.
			while (Shown<LondonLevelCompletedDialog>() == null && clock.Elapsed.TotalSeconds < 240)
			{
				guest.Send("click AttackButton");
				guest.Send("wait 2");
				GameObject attack = Find("AttackButton");
				if (attack != null) EngineHost.Click(attack);
				EngineHost.Run(2f);
			}
			string screen = guest.Screen();
			// On failure the message carries both games' screens.
			Assert.True(Shown<LondonLevelCompletedDialog>() != null, "no result on this game:\n" + Program.ScreenText() + "\nthe guest:\n" + screen);
			// The guest may reach its result later, so it gets up to 30 more waits of two seconds.
			for (int i = 0; i < 30 && !screen.Contains("dialog LondonLevelCompletedDialog"); i++)
			{
				guest.Send("wait 2");
				screen = guest.Screen();
			}
			Assert.Contains("scene GamePlay", screen);
			Assert.Contains("dialog LondonLevelCompletedDialog", screen);
			// Checks the guest's whole output, not just its last screen.
			Assert.DoesNotContain(guest.Log, line => line.Contains("Lobby does not exist"));
		}
	}

	static T Shown<T>() where T : MonoBehaviour
	{
		// The first T on an object Program.Objects lists whose component is active and enabled, or
		// null, which the loop above reads as not yet shown.
		return Program.Objects().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);
	}

	// The second game: the built host, joining this test's servers, driven through its standard input.
	sealed class GuestGame : IDisposable
	{
		readonly Process process;
		readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();

		public GuestGame(string settingsFile, string dataPath)
		{
			// Removes data left by an earlier run, so the guest starts from an empty folder.
			if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
			// Uses the dotnet executable named by DOTNET_HOST_PATH when it is set, otherwise
			// dotnet from the PATH.
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			// Arguments go through ArgumentList, so a path with spaces stays one argument.
			foreach (string arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--join=" + settingsFile, "--tutorial-done", dataPath }) start.ArgumentList.Add(arg);
			process = Process.Start(start);
			// Each output line goes to lines, which Screen consumes, and to Log, which keeps the
			// whole output for the final check; the handler is attached before BeginOutputReadLine
			// starts reading.
			process.OutputDataReceived += (s, e) => { if (e.Data != null) { lines.Add(e.Data); Log.Enqueue(e.Data); } };
			process.BeginOutputReadLine();
		}

		public void Send(string command)
		{
			process.StandardInput.WriteLine(command);
		}

		// What `screen` prints once the commands sent before have run (an unknown command's help line
		// ends it).
		public string Screen()
		{
			Send("screen");
			Send("?");
			List<string> screen = new List<string>();
			string line;
			// Waits up to 120 seconds for each line and returns what it has on a timeout. Every
			// line starting with "scene " begins the list afresh, so output of earlier commands
			// and older dumps is dropped and only the last dump is kept.
			while (lines.TryTake(out line, TimeSpan.FromSeconds(120)) && !line.StartsWith("> commands", StringComparison.Ordinal))
			{
				if (line.StartsWith("scene ", StringComparison.Ordinal)) screen.Clear();
				screen.Add(line);
			}
			return string.Join("\n", screen);
		}

		// A tap on the guest's control whose path ends with the given names.
		public void Tap(string pathEnd)
		{
			string screen = Screen();
			// Button lines start with "button " and carry the path before " at ("; a path matches
			// when it equals pathEnd or ends with "/" plus pathEnd, so "joinButton" does not match
			// "rejoinButton". The last match on the screen is taken.
			string path = screen.Split('\n').Where(l => l.StartsWith("button ", StringComparison.Ordinal)).Select(l => l.Substring(7).Split(" at (")[0]).LastOrDefault(p => p == pathEnd || p.EndsWith("/" + pathEnd, StringComparison.Ordinal));
			Assert.True(path != null, "the guest has nothing to tap at " + pathEnd + "\n" + screen);
			Send("click " + path);
		}

		public void Dispose()
		{
			try
			{
				// Asks the guest to quit and waits ten seconds before killing it and its child
				// processes; an IOException while writing, when the pipe to the guest is closed,
				// also leads to the kill.
				Send("quit");
				if (!process.WaitForExit(10000)) process.Kill(true);
			}
			catch (IOException) { process.Kill(true); }
			process.Dispose();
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
			// A background thread reads frames while the socket is open; an abort makes the
			// pending Result throw AggregateException, which ends the thread quietly, and as a
			// background thread it does not keep the test process alive.
			new System.Threading.Thread(() => {
				byte[] buffer = new byte[65536];
				try
				{
					while (socket.State == System.Net.WebSockets.WebSocketState.Open)
					{
						System.Net.WebSockets.WebSocketReceiveResult r = socket.ReceiveAsync(new ArraySegment<byte>(buffer), System.Threading.CancellationToken.None).Result;
						string data = System.Text.Encoding.UTF8.GetString(buffer, 0, r.Count);
						// Only "42" frames are kept, an engine.io message (4) carrying a socket.io
						// event (2) whose rest is a JSON array [name, data]; other frames such as
						// pings are ignored.
						if (data.StartsWith("42")) received.Add((JsonArray)JsonNode.Parse(data.Substring(2)));
					}
				}
				catch (AggregateException) { }
			}) { IsBackground = true }.Start();
		}

		public void Emit(string name, JsonNode data)
		{
			// For example Emit("created", x) sends the text 42["created",x] as one text frame.
			byte[] frame = System.Text.Encoding.UTF8.GetBytes("42" + new JsonArray(name, data).ToJsonString());
			socket.SendAsync(new ArraySegment<byte>(frame), System.Net.WebSockets.WebSocketMessageType.Text, true, System.Threading.CancellationToken.None).Wait();
		}

		public JsonNode Await(string name)
		{
			JsonArray packet;
			// Takes received events in order and drops those with other names; it gives null once
			// no event at all arrives for ten seconds, so a steady stream of other events can
			// lengthen the wait.
			while (received.TryTake(out packet, TimeSpan.FromSeconds(10)))
				if ((string)packet[0] == name) return packet[1];
			return null;
		}

		public void Dispose()
		{
			// Abort closes the socket at once, which ends the reader thread.
			socket.Abort();
		}
	}
}
