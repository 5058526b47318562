// What the Unity player does before the game's own code runs: the data folder, the host map that
// points the names the game's settings use at the stand-in servers, the scenes, the first scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using GameServerStub;
using UnityEngine;

namespace GameHost
{
	public static class Boot
	{
		public static readonly string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");

		// The stand-in servers' settings, with the remote config handing out their address: the game's
		// sockets look names up in DNS, which the host map does not reach.
		public static ServerSettings ServerSettings(string path = null)
		{
			ServerSettings settings = GameServerStub.ServerSettings.Load(path);
			settings.hostName = settings.bindAddress;
			return settings;
		}

		// The API keeps the port its URL names (the remote config hands out the server's own); the
		// remote config and the assets are asked of the API's port.
		public static Dictionary<string, string> HostMap(GameServer server)
		{
			string local = server.Settings.bindAddress;
			string api = local + ":" + server.HttpPort;
			AppConfig.AppConfigData builtIn = new AppConfig.AppConfigData();
			Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			map[new Uri(builtIn.networkServicesServer).Host] = local;
			map[new Uri(builtIn.cmsServicesServer).Host] = local;
			map[builtIn.networkSocketIP] = local;
			map[server.Settings.hostName] = local;
			map[new Uri(AppConfig.ConfigUrl).Host] = api;
			map[new Uri(builtIn.networkAssetServer).Host] = api;
			map[new Uri(server.Settings.assetServer).Host] = api;
			return map;
		}

		// A player on the stand-in server who has finished the tutorial: every lesson of the CMS, the
		// tutorial level, the tutorial summon and the last tutorial step.
		public static int PlayerWithTutorialDone(GameServer server)
		{
			if (server.State == null) return JoinedPlayerWithTutorialDone(server);
			State state = server.State;
			lock (state.Lock)
			{
				Player p = state.NewPlayer(null);
				p.new_user = false;
				foreach (JsonNode lesson in state.List("tutorial")) p.lessons.Add(State.Str(lesson, "key"));
				p.lessons.Add(state.ConfigString("LAST_TUTORIAL_ID", null));
				p.lessons.Add(state.ConfigString("PLAYER_TUTORIAL_LEVEL", null));
				p.lessons.Add(state.ConfigString("TUTORIAL_GACHA_EVENT", null));
				p.lessons.Remove(null);
				return p.uuid;
			}
		}

		// The same on the servers of another process, through their API: a new player (APIGetUser) who
		// finishes those lessons (APIFinishedUserLessons), read from the same CMS file.
		static int JoinedPlayerWithTutorialDone(GameServer server)
		{
			State cms = new State(server.Settings);
			List<string> lessons = cms.List("tutorial").Select(lesson => State.Str(lesson, "key")).ToList();
			lessons.Add(cms.ConfigString("LAST_TUTORIAL_ID", null));
			lessons.Add(cms.ConfigString("PLAYER_TUTORIAL_LEVEL", null));
			lessons.Add(cms.ConfigString("TUTORIAL_GACHA_EVENT", null));
			lessons.RemoveAll(lesson => lesson == null);
			string api = "http://" + server.Settings.bindAddress + ":" + server.HttpPort + "/api/";
			using (HttpClient http = new HttpClient())
			{
				HttpResponseMessage login = http.PostAsync(api + "APIGetUser", new FormUrlEncodedContent(new Dictionary<string, string> { ["uuid"] = "-1" })).Result;
				JsonNode user = JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["user"];
				HttpRequestMessage finish = new HttpRequestMessage(HttpMethod.Post, api + "APIFinishedUserLessons");
				finish.Headers.Add("token", (string)user["access_token"]);
				finish.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["lesson_keys"] = new JsonArray(lessons.Select(l => (JsonNode)l).ToArray()).ToJsonString() });
				http.SendAsync(finish).Result.EnsureSuccessStatusCode();
				return (int)user["uuid"];
			}
		}

		// Loads the first scene; uuid, when given, is stored on this device as its player's.
		public static void Start(string dataPath, GameServer server, int uuid = -1)
		{
			EngineHost.Init(dataPath, ResourcesDir, HostMap(server), Scenes.InBuild, Scenes.RootsOf);
			// The AIS build (environment variable AIS_BUILD=1): its settings view has isAISBuild set.
			if (Environment.GetEnvironmentVariable("AIS_BUILD") == "1")
				EngineHost.SetField(Resources.Load<GameObject>("DarkDialogSettings").GetComponents<MonoBehaviour>().First(mb => mb.GetType().Name == "LondonDialogSettings"), "isAISBuild", "true");
			// The lobby socket's port is the SocketIO object's own field: the game reads none for it.
			Scenes.Values["SocketIO/SocketIOComponent.port"] = server.LobbyPort.ToString();
			// The co-op battle's host listens on the settings' port for its guests (a free one for 0).
			server.Settings.networkPort = GameServer.FreePort(System.Net.IPAddress.Parse(server.Settings.bindAddress), server.Settings.networkPort);
			Scenes.Values["LobbyManager/LobbyManager.networkPort"] = server.Settings.networkPort.ToString();
			if (uuid > 0) ClientSetting.Instance.InitialUUID = uuid;
			EngineHost.SceneRootsCreated -= Scenes.SetUp;
			EngineHost.SceneRootsCreated += Scenes.SetUp;
			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.InBuild[0]);
			EngineHost.Frame();
		}
	}
}
