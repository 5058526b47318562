using System;
using System.Collections.Generic;
using System.Diagnostics;
using LitJson;
using UnityEngine;
using WebSocketSharp;

namespace SocketIO {
	/// <summary>
	/// Socket.IO client on the scene object "SocketIO", over a WebSocket (Engine.IO 3 framing, see
	/// SocketIO.cs). The server opens with "0{...,"pingInterval":ms}" and "40"; the client pings
	/// with "2" and the server answers "3". Events are emitted as 42["name",data]. The connection
	/// carries the player's uuid, name and session token in its query, which is how the lobby
	/// server knows who emits. Received events are queued on the socket's thread and handed to the
	/// handlers registered with On in Update, on the main thread.
	/// </summary>
	public class SocketIOComponent : MonoBehaviour {
		/// <summary>
		/// ws://host:port/socket.io/?EIO=3&amp;transport=websocket; when empty it is built from the
		/// network settings' socketIP and port below.
		/// </summary>
		public string url;
		public int port = 3000;
		public bool autoConnect = true;
		public float reconnectDelay = 5f;
		public float pingInterval = 25f;

		private WebSocket ws;
		private bool connected;
		private bool connecting;
		private Encoder encoder;
		private Decoder decoder;
		private Parser parser;

		private readonly object eventLock = new object();
		private Queue<SocketIOEvent> eventQueue = new Queue<SocketIOEvent>();
		private List<string> outgoing = new List<string>();
		private Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

		private Stopwatch clock = Stopwatch.StartNew();
		private double lastPing;
		private double reconnectAt;

		void Awake() {
			encoder = new Encoder();
			decoder = new Decoder();
			parser = new Parser();
		}

		void Start() {
			if (autoConnect) {
				Connect();
			}
		}

		void Update() {
			List<SocketIOEvent> events;
			lock (eventLock) {
				events = new List<SocketIOEvent>(eventQueue);
				eventQueue.Clear();
			}
			foreach (SocketIOEvent ev in events) {
				EmitEvent(ev);
			}

			double now = clock.Elapsed.TotalSeconds;
			if (connected && now - lastPing >= pingInterval) {
				lastPing = now;
				SendFrame(encoder.Encode(new Packet(EnginePacketType.PING)));
			}
			if (!connected && !connecting && autoConnect && reconnectAt > 0 && now >= reconnectAt) {
				Connect();
			}
		}

		void OnDestroy() {
			Close();
		}

		void OnApplicationQuit() {
			Close();
		}

		#region Connection

		public void Connect() {
			if (connected || connecting) {
				return;
			}
			connecting = true;
			reconnectAt = 0;

			WebSocket socket = new WebSocket(GetConnectionUrl());
			socket.OnOpen += (sender, e) => ConsoleLog.Log("SocketIOComponent >> socket open");
			socket.OnMessage += (sender, e) => OnMessage(socket, e);
			socket.OnError += (sender, e) => ConsoleLog.LogWarning("SocketIOComponent >> error: " + e.Message);
			socket.OnClose += (sender, e) => OnClose(socket);
			ws = socket;
			socket.ConnectAsync();
		}

		public void Close() {
			autoConnect = false;
			if (ws != null) {
				WebSocket socket = ws;
				ws = null;
				connected = false;
				connecting = false;
				if (socket.IsAlive) {
					socket.Send(encoder.Encode(new Packet(EnginePacketType.MESSAGE, SocketPacketType.DISCONNECT, 0, "/", -1, null)));
				}
				socket.Close();
			}
		}

		private string GetConnectionUrl() {
			string baseUrl = url;
			if (string.IsNullOrEmpty(baseUrl)) {
				baseUrl = string.Format("ws://{0}:{1}/socket.io/?EIO=3&transport=websocket", AppConfig.Instance.NetworkSettings.socketIP, port);
			}
			PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
			if (player == null || player.user == null) {
				return baseUrl;
			}
			return string.Format("{0}{1}uuid={2}&name={3}&token={4}", baseUrl, baseUrl.Contains("?") ? "&" : "?",
				player.user.uuid, Uri.EscapeDataString(player.user.username ?? string.Empty), Uri.EscapeDataString(NetworkManager.SessionToken ?? string.Empty));
		}

		private void OnClose(WebSocket socket) {
			if (socket != ws) {
				return;
			}
			ConsoleLog.LogWarning("SocketIOComponent >> socket closed");
			connected = false;
			connecting = false;
			reconnectAt = clock.Elapsed.TotalSeconds + reconnectDelay;
		}

		private void OnMessage(WebSocket socket, MessageEventArgs e) {
			if (socket != ws || !e.IsText) {
				return;
			}
			Packet packet;
			try {
				packet = decoder.Decode(e);
			} catch (SocketIOException ex) {
				ConsoleLog.LogError(ex.Message);
				return;
			}

			switch (packet.enginePacketType) {
			case EnginePacketType.OPEN:
				if (packet.json != null) {
					JsonData open = JsonMapper.ToObject(packet.json.ToString());
					if (open.Keys.Contains("pingInterval")) {
						pingInterval = (float) (int) open["pingInterval"] / 1000f;
					}
				}
				break;
			case EnginePacketType.PING:
				socket.Send(encoder.Encode(new Packet(EnginePacketType.PONG)));
				break;
			case EnginePacketType.CLOSE:
				socket.Close();
				break;
			case EnginePacketType.MESSAGE:
				OnSocketPacket(socket, packet);
				break;
			}
		}

		private void OnSocketPacket(WebSocket socket, Packet packet) {
			switch (packet.socketPacketType) {
			case SocketPacketType.CONNECT:
				List<string> frames;
				lock (eventLock) {
					connected = true;
					connecting = false;
					lastPing = clock.Elapsed.TotalSeconds;
					frames = new List<string>(outgoing);
					outgoing.Clear();
				}
				foreach (string frame in frames) {
					socket.Send(frame);
				}
				break;
			case SocketPacketType.DISCONNECT:
				socket.Close();
				break;
			case SocketPacketType.EVENT:
				if (packet.json == null) {
					return;
				}
				try {
					SocketIOEvent ev = parser.Parse(packet.json);
					lock (eventLock) {
						eventQueue.Enqueue(ev);
					}
				} catch (SocketIOException ex) {
					ConsoleLog.LogError(ex.Message);
				}
				break;
			case SocketPacketType.ERROR:
				ConsoleLog.LogError("SocketIOComponent >> server error: " + packet.json);
				break;
			}
		}

		#endregion

		#region Events

		public void On(string ev, Action<SocketIOEvent> callback) {
			if (!handlers.ContainsKey(ev)) {
				handlers[ev] = new List<Action<SocketIOEvent>>();
			}
			handlers[ev].Add(callback);
		}

		/// <summary>
		/// Sends 42["ev","str"]: the data is a JSON string.
		/// </summary>
		public void Emit(string ev, string str) {
			EmitMessage(JsonMapper.ToJson(new object[] { ev, str }));
		}

		/// <summary>
		/// Sends 42["ev",{...}]: the object's public fields as JSON.
		/// </summary>
		public void EmitFromObject(string ev, object obj) {
			EmitMessage(JsonMapper.ToJson(new object[] { ev, obj }));
		}

		private void EmitMessage(string raw) {
			Packet packet = new Packet(EnginePacketType.MESSAGE, SocketPacketType.EVENT, 0, "/", -1, new JSONObject(raw));
			SendFrame(encoder.Encode(packet));
		}

		/// <summary>
		/// Frames emitted before the server has confirmed the connection wait and go out in order
		/// once it does.
		/// </summary>
		private void SendFrame(string frame) {
			WebSocket socket;
			lock (eventLock) {
				if (!connected || ws == null) {
					outgoing.Add(frame);
					if (!connecting && autoConnect) {
						reconnectAt = clock.Elapsed.TotalSeconds;
					}
					return;
				}
				socket = ws;
			}
			socket.Send(frame);
		}

		private void EmitEvent(SocketIOEvent ev) {
			if (!handlers.ContainsKey(ev.name)) {
				return;
			}
			foreach (Action<SocketIOEvent> handler in handlers[ev.name].ToArray()) {
				try {
					handler(ev);
				} catch (Exception ex) {
					ConsoleLog.LogError("SocketIOComponent >> handler of '" + ev.name + "' failed: " + ex);
				}
			}
		}

		#endregion
	}
}
