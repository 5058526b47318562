// Stand-in for the game's servers: starts the HTTP API (with the CMS and the remote config), the
// chat socket and the co-op lobby socket on one address, each on the port its settings give
// (0 = a free port). Runnable (Main) and usable in-process: GameServer.Start(settings).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub
{
	public class ServerSettings
	{
		public string bindAddress = "127.0.0.1";
		// The names the remote config hands the game; the host maps them to bindAddress.
		public string hostName = "dev.game.example";
		public string assetServer = "http://assets.game.example/";
		public int httpPort = 8083;
		public int chatPort = 5000;
		public int lobbyPort = 3000;
		// Not a server's: the port that the co-op battle's host game listens on for its guests (UNET's
		// NetworkManager.networkPort), which the host sets on the game's LobbyManager (0 = a free port).
		public int networkPort = 7777;
		// Relative paths are taken from the settings file's folder, else the program's.
		public string cmsFile = "cms.json";
		public string facebookFile = "facebook.json";
		public string clientVersion = "1.2.0";
		// The store's public key (base64 X.509) that purchase receipts' signatures are checked with;
		// empty: no receipt is genuine.
		public string storePublicKey = "";
		// Codes for APIClaimPromoCode: {"CODE": {"item": reward id, "amount": n}}; carrier promotions
		// for APIClaimPromotion: {"operator": [{"promo_id", "item", "itemdata"}]}.
		public JsonObject promoCodes;
		public JsonObject promotions;
		public string baseDir = AppContext.BaseDirectory;

		public static ServerSettings Load(string path = null)
		{
			if (path == null || !File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, path ?? "GameServer.settings.json");
			ServerSettings s = new ServerSettings();
			JsonObject o = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			foreach (var f in typeof(ServerSettings).GetFields())
				if (o[f.Name] != null) f.SetValue(s, o[f.Name].Deserialize(f.FieldType));
			s.baseDir = Path.GetDirectoryName(Path.GetFullPath(path));
			return s;
		}

		public string PathOf(string file)
		{
			if (Path.IsPathRooted(file)) return file;
			string path = Path.Combine(baseDir, file);
			return File.Exists(path) ? path : Path.Combine(AppContext.BaseDirectory, file);
		}
	}

	public class GameServer : IDisposable
	{
		public ServerSettings Settings { get; private set; }
		public State State { get; private set; }
		public int HttpPort { get { return http != null ? http.Port : Settings.httpPort; } }
		public int ChatPort { get { return chat != null ? chat.Port : Settings.chatPort; } }
		public int LobbyPort { get { return lobby != null ? lobby.Port : Settings.lobbyPort; } }
		public ChatServer Chat { get { return chat; } }

		HttpServer http;
		ChatServer chat;
		LobbyServer lobby;

		public static GameServer Start(ServerSettings settings = null)
		{
			GameServer server = new GameServer();
			server.Settings = settings = settings ?? ServerSettings.Load();
			IPAddress address = IPAddress.Parse(settings.bindAddress);
			server.State = new State(settings);
			server.chat = new ChatServer(address, settings.chatPort);
			server.lobby = new LobbyServer(server.State, address, settings.lobbyPort);
			server.http = new HttpServer(address, settings.httpPort, new Api(server.State, server).Handle);
			return server;
		}

		// The servers that another process started with these settings, on their ports: nothing is
		// started here, and there is no State.
		public static GameServer Join(ServerSettings settings)
		{
			return new GameServer { Settings = settings };
		}

		// The remote config that AppConfig.ApplyConfigByData reads (AppConfigData's keys).
		public string RemoteConfig()
		{
			string api = string.Format("http://{0}:{1}/api/", Settings.hostName, HttpPort);
			return new JsonObject {
				["networkGameBackendVersion"] = "3",
				["networkLibraryBackendVersion"] = "3",
				["networkSocketIP"] = Settings.hostName,
				["networkSocketPort"] = ChatPort,
				["networkServicesServer"] = api,
				["networkAssetServer"] = Settings.assetServer,
				["cmsServicesServer"] = api,
				["cmsVersion"] = "3",
				["cmsGameVersion"] = Settings.clientVersion,
				["lobbySocketPort"] = LobbyPort,
			}.ToJsonString(State.Json);
		}

		public static int FreePort(IPAddress address, int port)
		{
			if (port != 0) return port;
			TcpListener l = new TcpListener(address, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Stop()
		{
			if (http != null) http.Stop();
			if (chat != null) chat.Stop();
			if (lobby != null) lobby.Stop();
			http = null; chat = null; lobby = null;
		}

		public void Dispose() { Stop(); }

		public static int Main(string[] args)
		{
			// [settings file] then field/value pairs, e.g. "httpPort 0 chatPort 0".
			int first = args.Length % 2;
			ServerSettings settings = ServerSettings.Load(first == 1 ? args[0] : null);
			for (int i = first; i + 1 < args.Length; i += 2)
			{
				var f = typeof(ServerSettings).GetField(args[i].TrimStart('-'));
				if (f != null) f.SetValue(settings, Convert.ChangeType(args[i + 1], f.FieldType));
			}
			using (GameServer server = Start(settings))
			{
				Console.WriteLine("http {0}:{1} (api /api/, config {2}), chat {0}:{3}, lobby {0}:{4}", settings.bindAddress, server.HttpPort, ConfigPath, server.ChatPort, server.LobbyPort);
				ManualResetEvent quit = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
				quit.WaitOne();
			}
			return 0;
		}

		public const string ConfigPath = "/<bucket>/bor_configs/<env>/bor.<version>";
	}
}
