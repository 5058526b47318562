// Stand-in for UnityEngine.Networking.NetworkManager and the lobby classes (declarations).
using System.Collections.Generic;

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
		public string onlineScene = "";
		public string offlineScene = "";
		public NetworkClient client;

		public bool isNetworkActive { get; internal set; }
		public static string networkSceneName { get; internal set; } = "";

		public virtual NetworkClient StartHost() { isNetworkActive = true; NetworkServer.active = true; NetworkClient.active = true; client = new NetworkClient { isConnected = true, connection = new NetworkConnection() }; return client; }
		public virtual void StopHost() { isNetworkActive = false; NetworkServer.active = false; NetworkClient.active = false; }
		public NetworkClient StartClient() { return StartHost(); }
		public void StopClient() { StopHost(); }
		public bool StartServer() { NetworkServer.active = true; isNetworkActive = true; return true; }
		public void StopServer() { NetworkServer.active = false; }
		public virtual void ServerChangeScene(string newSceneName) { networkSceneName = newSceneName; SceneManagement.SceneManager.LoadScene(newSceneName); }

		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientDisconnect(NetworkConnection conn) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
		public virtual void OnStartHost() { }
		public virtual void OnStopHost() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
	}

	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		public bool ShowLobbyGUI = true;

		public bool readyToBegin { get; set; }
		public byte slot { get; set; }

		public void SendReadyToBeginMessage() { readyToBegin = true; }
		public void SendNotReadyToBeginMessage() { readyToBegin = false; }
		public void RemovePlayer() { }

		public virtual void OnClientEnterLobby() { }
		public virtual void OnClientExitLobby() { }
		public virtual void OnClientReady(bool readyState) { }
	}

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
