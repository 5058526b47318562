// Stand-in for UnityEngine.Networking.NetworkManager and the lobby player (HostMode.cs,
// Transport.cs). StartHost starts the server, listening on networkAddress:networkPort, and its local
// client; the connection's callbacks (OnServerConnect, OnClientConnect, then by default Ready and
// AddPlayer, OnServerReady, OnServerAddPlayer spawning playerPrefab as the local player) come after
// Update in the same frame. StartClient joins the server that this process runs, else connects to
// networkAddress:networkPort (another process); when nobody listens there within UNET's connect
// attempts (20 s), the connection fails as with an unreachable host (OnClientDisconnect).
// onlineScene is not switched to.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public int maxConnections = 4;
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		public bool dontDestroyOnLoad = true;
		public bool autoCreatePlayer = true;
		public string onlineScene = "";
		public string offlineScene = "";
		[System.NonSerialized] public NetworkClient client;

		[field: System.NonSerialized] public bool isNetworkActive { get; internal set; }
		public static string networkSceneName { get; internal set; } = "";

		public int numPlayers
		{
			get
			{
				int n = 0;
				foreach (NetworkConnection c in NetworkServer.connections)
					foreach (PlayerController p in c.playerControllers)
						if (p.gameObject != null) n++;
				return n;
			}
		}

		void Awake() { InitializeSingleton(); }

		void InitializeSingleton()
		{
			if (singleton == this) return;
			if (dontDestroyOnLoad)
			{
				if (singleton != null)
				{
					Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
					Destroy(gameObject);
					return;
				}
				singleton = this;
				if (transform.parent == null) DontDestroyOnLoad(gameObject);
			}
			else singleton = this;
		}

		#region Start and stop
		public virtual NetworkClient StartHost()
		{
			OnStartHost();
			if (!StartServer()) return null;
			client = HostMode.ConnectLocalClient(this);
			OnStartClient(client);
			return client;
		}

		public bool StartServer()
		{
			InitializeSingleton();
			if (NetworkServer.active) return false;
			if (!Link.Listen(networkAddress, networkPort)) return false;
			HostMode.s_Manager = this;
			OnStartServer();
			NetworkServer.active = true;
			isNetworkActive = true;
			NetworkServer.SpawnObjects();
			return true;
		}

		public NetworkClient StartClient()
		{
			InitializeSingleton();
			HostMode.s_Manager = this;
			client = NetworkServer.active && !NetworkServer.localClientActive ? HostMode.ConnectLocalClient(this) : HostMode.ConnectRemoteClient(this);
			isNetworkActive = true;
			OnStartClient(client);
			return client;
		}

		public virtual void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = NetworkClient.active;
			if (!NetworkClient.active) GoOffline();
		}

		public void StopClient()
		{
			OnStopClient();
			HostMode.StopLocalClient();
			client = null;
			isNetworkActive = NetworkServer.active;
			if (!NetworkServer.active) GoOffline();
		}

		void GoOffline()
		{
			if (!string.IsNullOrEmpty(offlineScene) && offlineScene != SceneManager.GetActiveScene().name) SceneManager.LoadScene(offlineScene);
		}

		/// <summary>
		/// This stub sets the scene name and loads the scene at once. UNET's ServerChangeScene also
		/// marks every client not ready, loads the scene asynchronously and sends its name to the
		/// clients.
		/// </summary>
		public virtual void ServerChangeScene(string newSceneName)
		{
			networkSceneName = newSceneName;
			SceneManager.LoadScene(newSceneName);
		}
		#endregion

		#region Server callbacks
		public virtual void OnServerConnect(NetworkConnection conn) { }

		public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }

		public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			if (playerPrefab.GetComponent<NetworkIdentity>() == null)
			{
				Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
				return;
			}
			// The player always appears at the origin here. UNET's NetworkManager places it at a
			// registered start position when one exists.
			GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnServerSceneChanged(string sceneName) { }
		#endregion

		#region Client callbacks
		public virtual void OnClientConnect(NetworkConnection conn)
		{
			if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene)
			{
				ClientScene.Ready(conn);
				if (autoCreatePlayer) ClientScene.AddPlayer(0);
			}
		}

		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (autoCreatePlayer) ClientScene.AddPlayer(0);
		}
		#endregion

		public virtual void OnStartHost() { }
		public virtual void OnStopHost() { }
		public virtual void OnStartServer() { }
		public virtual void OnStopServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
	}

	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		public bool ShowLobbyGUI = true;

		public bool readyToBegin { get; set; }
		public byte slot { get; set; }

		/// <summary>
		/// In this stub the flag is set and OnClientReady runs locally. UNET's lobby player sends a
		/// ready message to the server instead.
		/// </summary>
		public void SendReadyToBeginMessage() { readyToBegin = true; OnClientReady(true); }
		public void SendNotReadyToBeginMessage() { readyToBegin = false; OnClientReady(false); }
		public void RemovePlayer() { if (isServer) NetworkServer.Destroy(gameObject); }

		public virtual void OnClientEnterLobby() { }
		public virtual void OnClientExitLobby() { }
		public virtual void OnClientReady(bool readyState) { }
	}

	/// <summary>
	/// This stub holds only settings and runs none of UNET's lobby behaviour, such as filling
	/// lobbySlots or switching to playScene, so it acts as a plain NetworkManager.
	/// </summary>
	public class NetworkLobbyManager : NetworkManager
	{
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		public GameObject gamePlayerPrefab;
		public string lobbyScene = "";
		public string playScene = "";
		public int minPlayers;
		public int maxPlayersPerConnection = 1;
		public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];
	}
}
