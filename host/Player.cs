// What the Unity player does before the game's own code runs: the data folder, the host map that
// points the names the game's settings use at the stand-in servers, the scenes, the first scene.
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStub;
using UnityEngine;

namespace GameHost
{
	public static class Player
	{
		public static readonly string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");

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

		public static void Start(string dataPath, GameServer server)
		{
			EngineHost.Init(dataPath, ResourcesDir, HostMap(server), Scenes.InBuild, Scenes.RootsOf);
			EngineHost.SceneRootsCreated -= Scenes.SetUp;
			EngineHost.SceneRootsCreated += Scenes.SetUp;
			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.InBuild[0]);
			EngineHost.Frame();
		}
	}
}
