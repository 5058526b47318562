// Stand-in for UNET's server and clients: this process is the server with its local client (host
// mode), and remote clients in other processes connect to it (Transport.cs), or it is a remote
// client itself. Spawned objects are kept by netId; a command goes to the server's instance with
// the netId written in it and an RPC to each ready client's instance (in host mode the same
// object), as bytes read back through NetworkReader by the handlers that the weaver's code
// registered. A remote client is sent each spawned object (asset id, netId, position, whether it
// is that client's player, each behaviour's initial state) and builds it from the prefab or spawn
// handler registered for the asset id, and is told of each destroyed one. Messages, connections
// and SyncVar hooks are handled after Update in each frame; while a server or client runs, play
// runs at most ten times faster than real time, so that two processes keep step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		public static bool active { get; internal set; }
		public static bool localClientActive { get; internal set; }
		public static List<NetworkConnection> connections { get; } = new List<NetworkConnection>();
		/// <summary>
		/// Server and client share this one table in this stub, so on a remote client it holds that
		/// client's copies of spawned objects; UNET keeps the server's objects apart from the
		/// client's, which ClientScene.objects gives.
		/// </summary>
		public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return HostMode.s_Spawned; } }

		public static void Spawn(GameObject obj)
		{
			if (!active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			NetworkIdentity id = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
				return;
			}
			HostMode.Spawn(id);
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity id = player == null ? null : player.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.Log("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
				return false;
			}
			if (conn.playerControllers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
			{
				Debug.Log("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
				return false;
			}
			id.connectionToClient = conn;
			id.playerControllerId = playerControllerId;
			conn.playerControllers.Add(new PlayerController { playerControllerId = playerControllerId, unetView = id, gameObject = player });
			HostMode.Spawn(id);
			if (conn == HostMode.s_LocalToClient) HostMode.StartLocalPlayer(id);
			return true;
		}

		public static void Destroy(GameObject obj)
		{
			if (obj == null) return;
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (id != null) HostMode.Unspawn(id);
			Object.Destroy(obj);
		}

		public static void UnSpawn(GameObject obj)
		{
			NetworkIdentity id = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (id != null) HostMode.Unspawn(id);
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers.ToArray())
				if (pc.gameObject != null) Destroy(pc.gameObject);
			conn.playerControllers.Clear();
		}

		// A remote client that is ready is sent what the server has spawned.
		public static void SetClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
			if (conn.link == null) return;
			foreach (NetworkIdentity id in HostMode.s_Spawned.Values.ToArray())
				if (id != null) conn.link.Send(HostMode.SpawnMessage(id, conn));
		}

		// Spawns the objects with a NetworkIdentity that the scene already holds.
		public static bool SpawnObjects()
		{
			if (!active) return false;
			foreach (NetworkIdentity id in Object.FindObjectsOfType<NetworkIdentity>())
				if (id.netId.IsEmpty() && id.connectionToClient == null) HostMode.Spawn(id);
			return true;
		}

		public static void Shutdown()
		{
			if (!active) return;
			Link.StopListening();
			foreach (NetworkConnection c in connections)
			{
				c.isConnected = false;
				if (c.link != null) c.link.Close();
			}
			connections.Clear();
			active = false;
			localClientActive = false;
			HostMode.s_LocalToClient = null;
		}
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }
		public static List<NetworkClient> allClients { get; } = new List<NetworkClient>();

		public NetworkConnection connection { get; internal set; }
		public bool isConnected { get; internal set; }
		public string serverIp { get; internal set; } = "";
		public int serverPort { get; internal set; }

		public static void ShutdownAll()
		{
			foreach (NetworkClient c in allClients.ToArray()) c.Shutdown();
		}

		public void Disconnect()
		{
			isConnected = false;
			if (connection != null) connection.isConnected = false;
			if (connection != null && connection.link != null) connection.link.Close();
		}

		public void Shutdown()
		{
			Disconnect();
			allClients.Remove(this);
			if (allClients.Count == 0) active = false;
		}
	}

	public static class ClientScene
	{
		public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);
		public delegate void UnSpawnDelegate(GameObject spawned);

		internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		internal static readonly Dictionary<string, KeyValuePair<SpawnDelegate, UnSpawnDelegate>> s_SpawnHandlers = new Dictionary<string, KeyValuePair<SpawnDelegate, UnSpawnDelegate>>();

		public static bool ready { get; internal set; }
		public static NetworkConnection readyConnection { get; internal set; }

		// Gives the object (a prefab, or one built in code) that asset id; a client builds its copy of
		// what the server spawns with that id from it.
		public static void RegisterPrefab(GameObject prefab, NetworkHash128 newAssetId)
		{
			NetworkIdentity id = prefab == null ? null : prefab.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.LogError("Could not register '" + prefab + "' since it contains no NetworkIdentity component");
				return;
			}
			id.m_AssetId = newAssetId;
			s_Prefabs[newAssetId.ToString()] = prefab;
		}

		public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
		{
			if (spawnHandler == null || unspawnHandler == null)
			{
				Debug.LogError("RegisterSpawnHandler custom spawn function null for " + assetId);
				return;
			}
			s_SpawnHandlers[assetId.ToString()] = new KeyValuePair<SpawnDelegate, UnSpawnDelegate>(spawnHandler, unspawnHandler);
		}

		public static List<PlayerController> localPlayers
		{
			get { return readyConnection == null ? new List<PlayerController>() : readyConnection.playerControllers; }
		}

		// Tells the server that this client has its scene loaded.
		public static bool Ready(NetworkConnection conn)
		{
			// A second call gives true and keeps the first connection; UNET logs an error that
			// there can only be one ready connection and gives false.
			if (ready) return true;
			if (conn == null) return false;
			ready = true;
			readyConnection = conn;
			conn.isReady = true;
			if (conn.link != null)
			{
				NetworkWriter w = new NetworkWriter();
				w.StartMessage(HostMode.MsgReady);
				w.FinishMessage();
				return conn.link.Send(w.ToArray());
			}
			HostMode.Post(() =>
			{
				NetworkConnection server = HostMode.ServerSide(conn);
				if (server == null) return;
				if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReady(server);
				else NetworkServer.SetClientReady(server);
			});
			return true;
		}

		public static bool AddPlayer(short playerControllerId) { return AddPlayer(readyConnection, playerControllerId); }

		// Asks the server for this client's player object.
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			// This stub fails unless Ready has already been called; UNET, given a connection while
			// not ready, makes the client ready with it before asking for the player.
			if (readyConn == null || !ready)
			{
				Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
				return false;
			}
			if (readyConn.link != null)
			{
				NetworkWriter w = new NetworkWriter();
				w.StartMessage(HostMode.MsgAddPlayer);
				w.Write(playerControllerId);
				w.FinishMessage();
				return readyConn.link.Send(w.ToArray());
			}
			HostMode.Post(() =>
			{
				NetworkConnection server = HostMode.ServerSide(readyConn);
				if (server != null && NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayer(server, playerControllerId);
			});
			return true;
		}

		public static void DestroyAllClientObjects() { HostMode.DestroyAll(); }
	}

	internal static class HostMode
	{
		internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		static readonly Queue<Action> s_Queue = new Queue<Action>();
		static readonly Dictionary<(NetworkBehaviour, FieldInfo), object> s_SyncVars = new Dictionary<(NetworkBehaviour, FieldInfo), object>();
		static readonly Dictionary<Type, FieldInfo[]> s_HookFields = new Dictionary<Type, FieldInfo[]>();

		internal const short MsgObjectDestroy = 1, MsgRpc = 2, MsgObjectSpawn = 3, MsgCommand = 5, MsgReady = 35, MsgAddPlayer = 37;
		// Play runs at most this many times faster than real time while another process is connected.
		const float PlaySpeed = 10f;

		// The server's end of the local client's connection, and this process's client's end of its
		// connection to the server (local or remote).
		internal static NetworkConnection s_LocalToClient;
		internal static NetworkConnection s_LocalToServer;
		// The manager whose callbacks the server's and the client's connections call.
		internal static NetworkManager s_Manager;
		static int s_NextConnectionId;
		static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
		static double s_LastFrame;

		static HostMode()
		{
			EngineHost.AfterUpdate += Update;
			EngineHost.ResetAll += Reset;
		}

		static void Reset()
		{
			s_Spawned.Clear();
			s_Queue.Clear();
			s_SyncVars.Clear();
			s_LocalToClient = s_LocalToServer = null;
			s_Manager = null;
			Link.CloseAll();
			ClientScene.s_Prefabs.Clear();
			ClientScene.s_SpawnHandlers.Clear();
			NetworkServer.active = NetworkServer.localClientActive = false;
			NetworkServer.connections.Clear();
			NetworkClient.allClients.Clear();
			NetworkClient.active = false;
			ClientScene.ready = false;
			ClientScene.readyConnection = null;
			NetworkManager.singleton = null;
		}

		internal static void Post(Action a) { s_Queue.Enqueue(a); }

		internal static NetworkConnection ServerSide(NetworkConnection clientConn)
		{
			return clientConn == s_LocalToServer && NetworkServer.active ? s_LocalToClient : null;
		}

		static void Update()
		{
			if (NetworkServer.active || NetworkClient.active)
			{
				double due = s_LastFrame + Time.FrameDelta * 1000.0 / PlaySpeed, now = s_Clock.Elapsed.TotalMilliseconds;
				if (now < due) System.Threading.Thread.Sleep((int)Math.Ceiling(due - now));
			}
			s_LastFrame = s_Clock.Elapsed.TotalMilliseconds;
			Link.Event received;
			while (Link.s_Inbox.TryDequeue(out received))
			{
				try { Receive(received); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
			for (int guard = 0; guard < 10000 && s_Queue.Count > 0; guard++)
			{
				Action a = s_Queue.Dequeue();
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (NetworkClient.active) CheckSyncVars();
		}

		#region Connections
		internal static NetworkClient ConnectLocalClient(NetworkManager manager)
		{
			s_LocalToClient = new NetworkConnection { connectionId = 0, address = "localClient" };
			s_LocalToServer = new NetworkConnection { connectionId = 0, address = "localServer" };
			NetworkServer.connections.Add(s_LocalToClient);
			NetworkServer.localClientActive = true;
			NetworkClient client = new NetworkClient { connection = s_LocalToServer, isConnected = true, serverIp = "localServer", serverPort = manager.networkPort };
			NetworkClient.allClients.Add(client);
			NetworkClient.active = true;
			// The local client sees what the server has already spawned.
			foreach (NetworkIdentity id in s_Spawned.Values.ToArray()) StartClient(id);
			NetworkConnection toClient = s_LocalToClient, toServer = s_LocalToServer;
			Post(() =>
			{
				if (NetworkServer.active && s_LocalToClient == toClient) manager.OnServerConnect(toClient);
			});
			Post(() =>
			{
				if (client.isConnected) manager.OnClientConnect(toServer);
			});
			return client;
		}

		// A client of a server in another process (or of none: the connection fails, as with an
		// unreachable host, with OnClientDisconnect).
		internal static NetworkClient ConnectRemoteClient(NetworkManager manager)
		{
			NetworkConnection conn = new NetworkConnection { connectionId = 0, address = manager.networkAddress, isReady = false, isConnected = false };
			NetworkClient client = new NetworkClient { connection = conn, isConnected = false, serverIp = manager.networkAddress, serverPort = manager.networkPort };
			conn.link = Link.Connect(manager.networkAddress, manager.networkPort);
			conn.link.connection = conn;
			NetworkClient.allClients.Add(client);
			NetworkClient.active = true;
			s_LocalToServer = conn;
			return client;
		}

		internal static void StopLocalClient()
		{
			DestroyAll();
			NetworkClient.ShutdownAll();
			NetworkClient.active = false;
			ClientScene.ready = false;
			ClientScene.readyConnection = null;
			if (s_LocalToServer != null) s_LocalToServer.isConnected = false;
			if (s_LocalToServer != null && s_LocalToServer.link != null) s_LocalToServer.link.Close();
			s_LocalToServer = null;
			NetworkServer.localClientActive = false;
		}
		#endregion

		#region Objects
		internal static void Spawn(NetworkIdentity id)
		{
			if (!id.netId.IsEmpty() && s_Spawned.ContainsKey(id.netId)) return;
			id.m_NetId = NetworkIdentity.NextId();
			id.m_IsServer = true;
			s_Spawned[id.m_NetId] = id;
			id.ForEach(b => b.OnStartServer());
			if (NetworkClient.active && NetworkServer.localClientActive) StartClient(id);
			foreach (NetworkConnection conn in NetworkServer.connections.ToArray())
				if (conn.link != null && conn.isReady) conn.link.Send(SpawnMessage(id, conn));
		}

		// What a remote client builds its copy by; isLocalPlayer tells it that the object is its player.
		internal static byte[] SpawnMessage(NetworkIdentity id, NetworkConnection conn)
		{
			// Behaviour state reaches a remote client only inside this message, written with
			// initialState true; UNET's server also sends SyncVars that change later to ready
			// clients as update messages.
			NetworkWriter w = new NetworkWriter();
			w.StartMessage(MsgObjectSpawn);
			w.Write(id.netId);
			w.Write(id.assetId);
			w.Write(id.transform.position);
			w.Write(id.connectionToClient == conn && id.playerControllerId >= 0);
			w.Write(id.playerControllerId);
			foreach (NetworkBehaviour b in id.Behaviours)
			{
				NetworkWriter state = new NetworkWriter();
				b.OnSerialize(state, true);
				w.WriteBytesFull(state.ToArray());
			}
			w.FinishMessage();
			return w.ToArray();
		}

		internal static void StartClient(NetworkIdentity id)
		{
			if (id.m_IsClient) return;
			id.m_IsClient = true;
			id.connectionToServer = s_LocalToServer;
			id.ForEach(b => b.PreStartClient());
			id.ForEach(b => b.OnStartClient());
			foreach (NetworkBehaviour b in id.Behaviours)
				foreach (FieldInfo f in HookFields(b.GetType()))
					s_SyncVars[(b, f)] = f.GetValue(b);
		}

		internal static void StartLocalPlayer(NetworkIdentity id)
		{
			id.isLocalPlayer = true;
			id.hasAuthority = true;
			id.connectionToServer = s_LocalToServer;
			if (ClientScene.readyConnection != null && !ClientScene.readyConnection.playerControllers.Any(p => p.unetView == id))
				ClientScene.readyConnection.playerControllers.Add(new PlayerController { playerControllerId = id.playerControllerId, unetView = id, gameObject = id.gameObject });
			id.ForEach(b => b.OnStartAuthority());
			id.ForEach(b => b.OnStartLocalPlayer());
		}

		internal static void Unspawn(NetworkIdentity id)
		{
			if (id.netId.IsEmpty() || !s_Spawned.Remove(id.netId)) return;
			if (id.m_IsServer)
			{
				NetworkWriter w = new NetworkWriter();
				w.StartMessage(MsgObjectDestroy);
				w.Write(id.netId);
				w.FinishMessage();
				foreach (NetworkConnection conn in NetworkServer.connections.ToArray())
					if (conn.link != null && conn.isReady) conn.link.Send(w.ToArray());
			}
			id.ForEach(b => b.OnNetworkDestroy());
			foreach ((NetworkBehaviour, FieldInfo) key in s_SyncVars.Keys.Where(k => k.Item1.gameObject == id.gameObject).ToArray()) s_SyncVars.Remove(key);
			if (id.connectionToClient != null) id.connectionToClient.playerControllers.RemoveAll(p => p.unetView == id);
			if (ClientScene.readyConnection != null) ClientScene.readyConnection.playerControllers.RemoveAll(p => p.unetView == id);
			id.m_IsServer = id.m_IsClient = false;
		}

		internal static void Destroyed(NetworkIdentity id) { Unspawn(id); }

		// What the server spawned goes with the client that saw it.
		internal static void DestroyAll()
		{
			foreach (NetworkIdentity id in s_Spawned.Values.ToArray())
			{
				Unspawn(id);
				if (id != null) Object.Destroy(id.gameObject);
			}
		}

		static NetworkIdentity Find(NetworkInstanceId netId)
		{
			NetworkIdentity id;
			return s_Spawned.TryGetValue(netId, out id) && id != null ? id : null;
		}
		#endregion

		#region Commands and RPCs
		internal static void SendCommand(NetworkBehaviour sender, NetworkWriter writer, int channelId, string cmdName)
		{
			if (!NetworkClient.active || s_LocalToServer == null || !s_LocalToServer.isConnected)
			{
				Debug.LogError("Send command attempted with no client running [client=" + (NetworkClient.allClients.FirstOrDefault()) + "].");
				return;
			}
			if (!sender.isLocalPlayer && !sender.hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			byte[] bytes = writer.ToArray();
			if (s_LocalToServer.link != null)
			{
				s_LocalToServer.link.Send(bytes);
				return;
			}
			NetworkConnection from = s_LocalToClient;
			Post(() => Deliver(bytes, cmdName, true, from));
		}

		internal static void SendRpc(NetworkBehaviour sender, NetworkWriter writer, int channelId, string rpcName)
		{
			if (!NetworkServer.active)
			{
				Debug.LogWarning("ClientRpc call on un-spawned object");
				return;
			}
			byte[] bytes = writer.ToArray();
			foreach (NetworkConnection conn in NetworkServer.connections.ToArray())
			{
				if (conn.isReady && conn.link != null) conn.link.Send(bytes);
				else if (conn.isReady && conn == s_LocalToClient) Post(() => Deliver(bytes, rpcName, false, conn));
			}
		}

		internal static void SendTargetRpc(NetworkBehaviour sender, NetworkConnection conn, NetworkWriter writer, string rpcName)
		{
			byte[] bytes = writer.ToArray();
			if (conn != null && conn.link != null) conn.link.Send(bytes);
			else if (conn != null && conn == s_LocalToClient) Post(() => Deliver(bytes, rpcName, false, conn));
		}

		// Reads the message header (length, type, hash, netId) and runs the registered handler on the
		// target's behaviour of the registered class, which reads the arguments.
		static void Deliver(byte[] bytes, string name, bool command, NetworkConnection from)
		{
			if (command ? !NetworkServer.active : !NetworkClient.active) return;
			NetworkReader reader = new NetworkReader(bytes);
			reader.ReadInt16();
			reader.ReadInt16();
			int hash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId netId = reader.ReadNetworkId();
			NetworkIdentity target = Find(netId);
			if (target == null)
			{
				Debug.LogWarning("Instance not found when handling " + (command ? "Command" : "ClientRpc") + " message [netId=" + netId + "]");
				return;
			}
			Type invokeClass;
			NetworkBehaviour.CmdDelegate handler;
			bool found = command ? NetworkBehaviour.TryGetCommand(hash, out invokeClass, out handler) : NetworkBehaviour.TryGetRpc(hash, out invokeClass, out handler);
			if (!found)
			{
				Debug.LogError("Found no receiver for incoming " + (command ? "command" : "RPC") + " [" + name + "] on " + target.gameObject + ", the server and client should have the same NetworkBehaviour instances [netId=" + netId + "].");
				return;
			}
			if (command && target.connectionToClient != from && !target.localPlayerAuthority && target.connectionToClient != null)
			{
				Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
				return;
			}
			NetworkBehaviour behaviour = target.Behaviours.FirstOrDefault(b => invokeClass.IsInstanceOfType(b));
			if (behaviour == null)
			{
				Debug.LogWarning("Found no behaviour for incoming [" + name + "] on " + target.gameObject + ", the server and client should have the same NetworkBehaviour instances [netId=" + netId + "].");
				return;
			}
			handler(behaviour, reader);
		}
		#endregion

		#region Remote connections
		// What the transport brought, on the main thread: a client connected to this server or lost,
		// this client's connection made, failed or lost, and their messages.
		static void Receive(Link.Event e)
		{
			NetworkConnection conn = e.link.connection;
			NetworkClient client = conn == null ? null : NetworkClient.allClients.FirstOrDefault(c => c.connection == conn);
			switch (e.kind)
			{
			case Link.Kind.Accepted:
				if (!NetworkServer.active)
				{
					e.link.Close();
					return;
				}
				conn = new NetworkConnection { connectionId = ++s_NextConnectionId, address = "remote", isReady = false, link = e.link };
				e.link.connection = conn;
				NetworkServer.connections.Add(conn);
				if (s_Manager != null) s_Manager.OnServerConnect(conn);
				break;
			case Link.Kind.Connected:
				if (client == null)
				{
					e.link.Close();
					return;
				}
				conn.isConnected = client.isConnected = true;
				if (s_Manager != null) s_Manager.OnClientConnect(conn);
				break;
			case Link.Kind.Failed:
			case Link.Kind.Closed:
				if (NetworkServer.connections.Contains(conn))
				{
					conn.isConnected = conn.isReady = false;
					NetworkServer.connections.Remove(conn);
					if (s_Manager != null) s_Manager.OnServerDisconnect(conn);
				}
				else if (client != null)
				{
					conn.isConnected = client.isConnected = false;
					if (s_Manager != null) s_Manager.OnClientDisconnect(conn);
				}
				break;
			case Link.Kind.Message:
				NetworkReader reader = new NetworkReader(e.bytes);
				reader.ReadInt16();
				short type = reader.ReadInt16();
				if (NetworkServer.connections.Contains(conn))
				{
					if (type == MsgReady && s_Manager != null) s_Manager.OnServerReady(conn);
					else if (type == MsgReady) NetworkServer.SetClientReady(conn);
					else if (type == MsgAddPlayer && s_Manager != null) s_Manager.OnServerAddPlayer(conn, reader.ReadInt16());
					else if (type == MsgCommand) Deliver(e.bytes, "command", true, conn);
				}
				else if (client != null)
				{
					if (type == MsgRpc) Deliver(e.bytes, "rpc", false, conn);
					else if (type == MsgObjectSpawn) SpawnRemote(reader);
					else if (type == MsgObjectDestroy) DestroyRemote(reader.ReadNetworkId());
				}
				break;
			}
		}

		// A remote client's copy of what the server spawned, from the prefab or the spawn handler
		// registered for its asset id.
		static void SpawnRemote(NetworkReader reader)
		{
			NetworkInstanceId netId = reader.ReadNetworkId();
			NetworkHash128 assetId = reader.ReadNetworkHash128();
			Vector3 position = reader.ReadVector3();
			bool localPlayer = reader.ReadBoolean();
			short playerControllerId = reader.ReadInt16();
			if (Find(netId) != null) return;
			GameObject prefab, go = null;
			KeyValuePair<ClientScene.SpawnDelegate, ClientScene.UnSpawnDelegate> handler;
			if (ClientScene.s_Prefabs.TryGetValue(assetId.ToString(), out prefab) && prefab != null) go = (GameObject)Object.Instantiate(prefab, position, Quaternion.identity);
			else if (ClientScene.s_SpawnHandlers.TryGetValue(assetId.ToString(), out handler)) go = handler.Key(position, assetId);
			NetworkIdentity id = go == null ? null : go.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + assetId + " netId=" + netId);
				return;
			}
			id.m_AssetId = assetId;
			id.m_NetId = netId;
			s_Spawned[netId] = id;
			foreach (NetworkBehaviour b in id.Behaviours) b.OnDeserialize(new NetworkReader(reader.ReadBytesAndSize()), true);
			StartClient(id);
			if (localPlayer)
			{
				id.playerControllerId = playerControllerId;
				StartLocalPlayer(id);
			}
		}

		static void DestroyRemote(NetworkInstanceId netId)
		{
			NetworkIdentity id = Find(netId);
			if (id == null) return;
			Unspawn(id);
			KeyValuePair<ClientScene.SpawnDelegate, ClientScene.UnSpawnDelegate> handler;
			if (ClientScene.s_SpawnHandlers.TryGetValue(id.assetId.ToString(), out handler)) handler.Value(id.gameObject);
			else Object.Destroy(id.gameObject);
		}
		#endregion

		#region SyncVar hooks
		static FieldInfo[] HookFields(Type type)
		{
			FieldInfo[] found;
			if (s_HookFields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					SyncVarAttribute a = (SyncVarAttribute)f.GetCustomAttribute(typeof(SyncVarAttribute));
					if (a != null && !string.IsNullOrEmpty(a.hook)) list.Add(f);
				}
			found = list.ToArray();
			s_HookFields[type] = found;
			return found;
		}

		// A SyncVar that changed since the last frame runs its hook on the client with the new value.
		static void CheckSyncVars()
		{
			// Hooks here come from comparing each hooked field once a frame with its last seen
			// value, so a hook runs after the field already holds the new value, and several
			// changes within one frame give one call; in UNET the generated setter or deserializer
			// calls the hook with the new value before the field is set.
			foreach (KeyValuePair<(NetworkBehaviour, FieldInfo), object> kv in s_SyncVars.ToArray())
			{
				NetworkBehaviour b = kv.Key.Item1;
				FieldInfo f = kv.Key.Item2;
				if (b == null || !b.isClient) continue;
				object now = f.GetValue(b);
				if (Equals(now, kv.Value)) continue;
				s_SyncVars[kv.Key] = now;
				string hook = ((SyncVarAttribute)f.GetCustomAttribute(typeof(SyncVarAttribute))).hook;
				MethodInfo m = null;
				for (Type t = b.GetType(); t != null && m == null; t = t.BaseType)
					m = t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { f.FieldType }, null);
				if (m == null)
				{
					Debug.LogError("SyncVar hook " + hook + " not found on " + b.GetType().Name);
					continue;
				}
				try { m.Invoke(b, new[] { now }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
				s_SyncVars[kv.Key] = f.GetValue(b);
			}
		}
		#endregion
	}
}
