/*
 * Runs one connection at a time. Connect starts a worker thread that opens the socket and reads
 * frames, and OnMessage and OnSocketPacket act on them on that thread. Update, on the main thread,
 * dispatches queued events, sends pings and reconnects. The field ws marks the current socket, and
 * callbacks from any other socket are ignored, so a closed or replaced connection cannot change
 * state. eventLock guards the event queue, the outgoing list and the connected flag, which change
 * together; sendLock keeps sends one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using WebSocketSharp;
using WebSocket = System.Net.WebSockets.ClientWebSocket;

namespace SocketIO {
	/// <summary>
	/// Socket.IO client on the scene object "SocketIO", over a WebSocket (Engine.IO 3 framing, see
	/// SocketIO.cs). The socket is .NET's ClientWebSocket, read on a worker thread: WebSocketSharp's
	/// client hands frames that arrive while it opens to Delegate.BeginInvoke, which .NET lacks, and
	/// a socket.io server speaks first. Each text frame reaches the Decoder as WebSocketSharp's
	/// MessageEventArgs. The server opens with "0{...,"pingInterval":ms}" and "40"; the client pings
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
		/// <summary>
		/// Used only when url is empty.
		/// </summary>
		public int port = 3000;
		public bool autoConnect = true;
		/// <summary>
		/// Seconds after a close before Update tries again, while autoConnect is set.
		/// </summary>
		public float reconnectDelay = 5f;
		/// <summary>
		/// Seconds between client pings; the server's open packet replaces it.
		/// </summary>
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

		/// <summary>
		/// Monotonic clock in seconds for ping and reconnect timing; a reconnectAt of 0 means no
		/// reconnect is scheduled.
		/// </summary>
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
			// The queued events are taken under the lock and dispatched after it is released, so
			// the receive thread is not held up while handlers run.
			List<SocketIOEvent> events;
			lock (eventLock) {
				events = new List<SocketIOEvent>(eventQueue);
				eventQueue.Clear();
			}
			foreach (SocketIOEvent ev in events) {
				EmitEvent(ev);
			}

			double now = clock.Elapsed.TotalSeconds;
			// Pings every pingInterval seconds, counted from the last ping or from the server's
			// connect confirmation.
			if (connected && now - lastPing >= pingInterval) {
				lastPing = now;
				SendFrame(encoder.Encode(new Packet(EnginePacketType.PING)));
			}
			// Only OnClose and SendFrame set reconnectAt above 0, and Connect puts it back to 0,
			// so each scheduled attempt fires once.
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
			// A call made while connecting or connected does nothing.
			if (connected || connecting) {
				return;
			}
			connecting = true;
			reconnectAt = 0;

			// The new socket is kept in a local and passed to its own thread, so that thread keeps
			// working on its socket even after ws is replaced or cleared.
			WebSocket socket = new WebSocket();
			ws = socket;
			Uri uri = new Uri(GetConnectionUrl());
			new Thread(() => Receive(socket, uri)) { IsBackground = true, Name = "SocketIO" }.Start();
		}

		public void Close() {
			// Turning autoConnect off stops Update from reconnecting after this deliberate close.
			// ws is cleared before closing, so the worker thread's error and close handling see a
			// socket that is no longer current and stay quiet.
			autoConnect = false;
			if (ws != null) {
				WebSocket socket = ws;
				ws = null;
				connected = false;
				connecting = false;
				if (socket.State == System.Net.WebSockets.WebSocketState.Open) {
					// Tells the server the socket.io session ends, then closes the output side,
					// waiting at most one second; close errors are ignored because the socket is
					// disposed next.
					Send(socket, encoder.Encode(new Packet(EnginePacketType.MESSAGE, SocketPacketType.DISCONNECT, 0, "/", -1, null)));
					try {
						socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(1000);
					} catch (Exception) {
					}
				}
				socket.Dispose();
			}
		}

		private void Receive(WebSocket socket, Uri uri) {
			// Runs on the worker thread. Parts of a message are collected in frame until
			// EndOfMessage, so a message longer than the 8192-byte buffer arrives whole, and only
			// text messages are passed on. Any exception ends the loop, and OnClose runs in every
			// case.
			try {
				socket.ConnectAsync(uri, CancellationToken.None).GetAwaiter().GetResult();
				ConsoleLog.Log("SocketIOComponent >> socket open");
				byte[] buffer = new byte[8192];
				List<byte> frame = new List<byte>();
				while (socket.State == System.Net.WebSockets.WebSocketState.Open) {
					WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
					if (result.MessageType == WebSocketMessageType.Close) {
						break;
					}
					frame.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
					if (!result.EndOfMessage) {
						continue;
					}
					if (result.MessageType == WebSocketMessageType.Text) {
						OnMessage(socket, TextMessage(frame.ToArray()));
					}
					frame.Clear();
				}
			} catch (Exception e) {
				if (socket == ws) {
					ConsoleLog.LogWarning("SocketIOComponent >> error: " + e.Message);
				}
			}
			OnClose(socket);
		}

		/// <summary>
		/// Finds WebSocketSharp's non-public MessageEventArgs(Opcode, byte[]) constructor once, so
		/// the decoder gets the argument type it takes.
		/// </summary>
		private static readonly ConstructorInfo messageConstructor = typeof(MessageEventArgs).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
			new[] { typeof(MessageEventArgs).Assembly.GetType("WebSocketSharp.Opcode"), typeof(byte[]) }, null);

		private static MessageEventArgs TextMessage(byte[] data) {
			// Opcode value 1 is passed, which is the text-frame opcode of the WebSocket standard.
			return (MessageEventArgs) messageConstructor.Invoke(new object[] { Enum.ToObject(messageConstructor.GetParameters()[0].ParameterType, 1), data });
		}

		private readonly object sendLock = new object();

		/// <summary>
		/// Both threads send: the worker answers pings and flushes waiting frames, and the main
		/// thread pings and emits. sendLock keeps to one send at a time, as ClientWebSocket
		/// requires, and a failed send is only logged.
		/// </summary>
		private void Send(WebSocket socket, string frame) {
			lock (sendLock) {
				try {
					socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
				} catch (Exception e) {
					ConsoleLog.LogWarning("SocketIOComponent >> send failed: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Appends the identity with "&amp;" when the base already has a query, as the default
		/// does, and with "?" otherwise. The default thus becomes
		/// ...?EIO=3&amp;transport=websocket&amp;uuid=...&amp;name=...&amp;token=.... Without a
		/// loaded player the base is used unchanged.
		/// </summary>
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
			// Acts only for the current socket: it marks the connection down and schedules a
			// reconnect. For example, a close at clock 100 s with reconnectDelay 5 gives
			// reconnectAt 105, which Update acts on if autoConnect is still set.
			if (socket != ws) {
				return;
			}
			ConsoleLog.LogWarning("SocketIOComponent >> socket closed");
			connected = false;
			connecting = false;
			reconnectAt = clock.Elapsed.TotalSeconds + reconnectDelay;
		}

		private void OnMessage(WebSocket socket, MessageEventArgs e) {
			if (socket != ws) {
				return;
			}
			Packet packet;
			try {
				// A frame the decoder rejects is logged and dropped, and the connection stays up.
				packet = decoder.Decode(e);
			} catch (SocketIOException ex) {
				ConsoleLog.LogError(ex.Message);
				return;
			}

			switch (packet.enginePacketType) {
			case EnginePacketType.OPEN:
				// The open packet gives pingInterval in milliseconds, so 25000 becomes 25 seconds.
				if (packet.json != null) {
					JsonData open = JsonMapper.ToObject(packet.json.ToString());
					if (open.Keys.Contains("pingInterval")) {
						pingInterval = (float) (int) open["pingInterval"] / 1000f;
					}
				}
				break;
			case EnginePacketType.PING:
				Send(socket, encoder.Encode(new Packet(EnginePacketType.PONG)));
				break;
			case EnginePacketType.CLOSE:
				// Abort ends the receive loop, whose OnClose then schedules a reconnect.
				socket.Abort();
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
				// connected is set and the waiting frames are taken in one locked step. SendFrame
				// on the main thread has therefore either queued its frame before this copy or
				// sees connected and sends the frame itself. lastPing restarts so the first ping
				// waits a full interval.
				lock (eventLock) {
					connected = true;
					connecting = false;
					lastPing = clock.Elapsed.TotalSeconds;
					frames = new List<string>(outgoing);
					outgoing.Clear();
				}
				foreach (string frame in frames) {
					Send(socket, frame);
				}
				break;
			case SocketPacketType.DISCONNECT:
				socket.Abort();
				break;
			case SocketPacketType.EVENT:
				// Events are parsed here on the worker thread but reach their handlers only in
				// Update.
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

		/// <summary>
		/// Several callbacks may share a name; they run in the order they were added.
		/// </summary>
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
			// An EVENT packet in the default namespace; the raw JSON array is parsed into a
			// JSONObject first.
			Packet packet = new Packet(EnginePacketType.MESSAGE, SocketPacketType.EVENT, 0, "/", -1, new JSONObject(raw));
			SendFrame(encoder.Encode(packet));
		}

		/// <summary>
		/// Frames emitted before the server has confirmed the connection wait and go out in order
		/// once it does.
		/// </summary>
		private void SendFrame(string frame) {
			// While not connected the frame waits in outgoing. If no attempt is running and
			// autoConnect is set, reconnectAt is set to now, so the next Update connects.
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
			Send(socket, frame);
		}

		private void EmitEvent(SocketIOEvent ev) {
			// Events with no registered handler are dropped.
			if (!handlers.ContainsKey(ev.name)) {
				return;
			}
			// A copy of the list is walked, so a handler may call On; an exception from one
			// handler is logged and the rest still run.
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
