/*
 * The client side of the socket lobby system. Init binds server socket events to handlers, and the
 * public methods emit requests built from the player's selected team and leader. Each handler
 * parses the event payload with LitJson, or reads its raw string, and raises a matching C# event.
 * Created, joined and left replies also overwrite the stored lobbyObject. Init must run before any
 * emit, because every request uses the socket it finds. One overload of CreateLobby and one of
 * LeaveLobby send HTTP requests through NetworkManager instead. The classes after the service are
 * payloads whose public field names are the JSON keys LitJson reads and writes.
 */
using LitJson;
using SocketIO;
using System.Collections.Generic;
using System;

public class LobbyInfoRO
{
	public readonly string lobby;
	public int member;
	public readonly PlayerCharacterRO character;
	public readonly string user;
}

public class LobbyService : ApiHandleService<LobbyService>
{
	#region socket & network

	/// <summary>
	/// Null until Init runs; every emit goes through this socket.
	/// </summary>
	SocketIOComponent socket;

	public void Init ()
	{
		// Needs a scene object named SocketIO that carries a SocketIOComponent.
		var socketObject = UnityEngine.GameObject.Find ("SocketIO");
		socket = socketObject.GetComponent<SocketIOComponent> ();
		socket.On ("resp_lobby_count", OnLobbyCountChanged);
		socket.On ("created_lobby", OnLobbyCreated);
		socket.On ("resp_lobby_list", OnLobbyListReceived);
		socket.On ("created_lobby_list", OnLobbyAdded);
		socket.On ("removed_lobby_list", OnLobbyRemoved);
		socket.On ("joined_lobby", OnLobbyJoined);
		socket.On ("changed_lobby_list", OnLobbyMemberCountChanged);
		socket.On ("leaved_lobby", OnLobbyLeft);
		socket.On ("destroyed_lobby", OnLobbyDestroyed);
		socket.On ("rcv_lobby_msg", OnMessageReceived);
		socket.On ("rcv_ready", OnReady);
		socket.On ("rcv_start", OnStart);
	}

	#endregion

	#region get lobby count

	/// <summary>
	/// Replaced, not merged, on each count reply.
	/// </summary>
	private Dictionary<string, int> levelLobbyCount = new Dictionary<string, int> ();

	public delegate void GetLevelLobbyCountHandler (bool success, Dictionary<string,int> lobbyCounts, Exception ex);

	public event GetLevelLobbyCountHandler OnLobbyCountChangedEvent;

	public void GetLevelLobbyCount (LobbyCountObject lobbyCountObject)
	{
		// The answer comes back later as resp_lobby_count through OnLobbyCountChanged, not as a
		// return value.
		socket.EmitFromObject ("req_lobby_count", lobbyCountObject);
	}

	private void OnLobbyCountChanged (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		// The payload must be a flat object mapping string keys to integers. The success flag
		// passed on here is always true.
		levelLobbyCount = JsonMapper.ToObject<Dictionary<string, int>> (json);
		if (OnLobbyCountChangedEvent != null) {
			OnLobbyCountChangedEvent (true, levelLobbyCount, null);
		}
	}

	#endregion

	#region create lobby

	/// <summary>
	/// Holds the lobby from the last created, joined or left reply. The added and member-count
	/// handlers use locals and leave this field unchanged.
	/// </summary>
	private LobbyObject lobbyObject = new LobbyObject ();

	public delegate void LobbyHandler (LobbyObject lobby);

	public event LobbyHandler OnLobbyCreatedEvent;

	public void CreateLobby (LevelVO level, InventoryTeamController teams)
	{
		var leader = ApiHandleService<PlayerService>.Instance.player.user.Leader;

		var createObject = new CreateLobbyObject ();
		// The room id joins the level id and difficulty with a colon, the same key GetLobbyList
		// sends. For example, level "3" at "easy" gives "3:easy".
		createObject.r = ApiHandleService<LobbyService>.Instance.GetLevelRoomId (level.id, level.difficulty);

		List<PlayerCharacterRO> characters = CSharpSingleton<TeamService>.Instance.GetTeamCharacterROs (CSharpSingleton<TeamService>.Instance.GetTeamObject (teams.SelectedTeamId));

		// Each team character becomes a LobbyCharacterInfo, in team order. The leader is sent
		// separately in l.
		foreach (PlayerCharacterRO character in characters) {
			var characterInfo = new LobbyCharacterInfo ();
			characterInfo.cms_id = character.itemInfo.id;
			characterInfo.level = character.Level;
			characterInfo.iuid = character.iuid;
			createObject.c.Add (characterInfo);
		}

		createObject.l = new LeaderCharacterObject ();
		createObject.l.level = leader.Level;
		createObject.l.iuid = leader.iuid;
		createObject.l.cms_id = leader.itemInfo.id;

		// The created lobby arrives later as created_lobby through OnLobbyCreated.
		socket.EmitFromObject ("create_lobby", createObject);
	}

	private void OnLobbyCreated (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		lobbyObject = JsonMapper.ToObject<LobbyObject> (json);
		if (OnLobbyCreatedEvent != null) {
			OnLobbyCreatedEvent (lobbyObject);
		}
	}

	#endregion

	#region join lobby

	public event LobbyHandler OnLobbyJoinedEvent;

	public void JoinLobby (string lobbyID, InventoryTeamController teams)
	{
		var joinObject = new JoinLobbyObject ();
		joinObject.r = lobbyID;
		// The announcement is the text Util.GetWord returns for the key, with the username
		// formatted into {0}.
		joinObject.m = string.Format (Util.GetWord ("player_joined_lobby", "{0} has joined the lobby!"), ApiHandleService<PlayerService>.Instance.player.user.username);

		List<PlayerCharacterRO> characters = CSharpSingleton<TeamService>.Instance.GetTeamCharacterROs (CSharpSingleton<TeamService>.Instance.GetTeamObject (teams.SelectedTeamId));

		foreach (PlayerCharacterRO character in characters) {
			var characterInfo = new LobbyCharacterInfo ();
			characterInfo.cms_id = character.itemInfo.id;
			characterInfo.level = character.Level;
			characterInfo.iuid = character.iuid;
			joinObject.c.Add (characterInfo);
		}

		// Uses the same team serialization as CreateLobby; the reply arrives as joined_lobby.
		socket.EmitFromObject ("join_lobby", joinObject);
	}


	private void OnLobbyJoined (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		lobbyObject = JsonMapper.ToObject<LobbyObject> (json);
		if (OnLobbyJoinedEvent != null) {
			OnLobbyJoinedEvent (lobbyObject);
		}
	}

	#endregion

	#region leave lobby

	public event LobbyHandler OnLobbyLeftEvent;

	public void LeaveLobby (LobbyObject lobby)
	{
		var messageObject = new LobbyClientMessageObject ();
		// The lobby's i value is sent as the room. The leaved_lobby reply is handled by
		// OnLobbyLeft.
		messageObject.r = lobby.i;
		messageObject.m = string.Format (Util.GetWord ("player_left_lobby", "{0} has left the lobby!"), ApiHandleService<PlayerService>.Instance.player.user.username);

		socket.EmitFromObject ("leave_lobby", messageObject);
	}

	private void OnLobbyLeft (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		lobbyObject = JsonMapper.ToObject<LobbyObject> (json);
		if (OnLobbyLeftEvent != null) {
			OnLobbyLeftEvent (lobbyObject);
		}
	}

	#endregion

	#region destroy lobby

	public delegate void GetLobbyRemovedHandler (string lobbyID);

	public event GetLobbyRemovedHandler OnLobbyDestroyedEvent;

	private void OnLobbyDestroyed (SocketIOEvent e)
	{
		// Reads the raw string payload instead of parsing JSON. The removed, ready and start
		// handlers do the same.
		string lobbyID = e.data.str;
		if (OnLobbyDestroyedEvent != null) {
			OnLobbyDestroyedEvent (lobbyID);
		}
	}

	#endregion

	#region get lobby list

	public delegate void GetLobbyListHandler (List<LobbyObject> lobbyList);

	public event GetLobbyListHandler OnLobbyListReceivedEvent;

	public void GetLobbyList (LevelVO level)
	{
		// Emits the room id string itself, not a JSON object.
		socket.Emit ("req_lobby_list", GetLevelRoomId (level.id, level.difficulty));
	}

	private List<LobbyObject> lobbyList = new List<LobbyObject> ();

	private void OnLobbyListReceived (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		// The payload must be a JSON array, and it replaces the whole stored list.
		lobbyList = JsonMapper.ToObject<List<LobbyObject>> (json);
		if (OnLobbyListReceivedEvent != null) {
			OnLobbyListReceivedEvent (lobbyList);
		}
	}

	public event LobbyHandler OnLobbyAddedEvent;

	private void OnLobbyAdded (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		// This local shadows the field, so list additions never overwrite the stored lobbyObject.
		LobbyObject lobbyObject = JsonMapper.ToObject<LobbyObject> (json);
		if (OnLobbyAddedEvent != null) {
			OnLobbyAddedEvent (lobbyObject);
		}
	}

	public event GetLobbyRemovedHandler OnLobbyRemovedEvent;

	private void OnLobbyRemoved (SocketIOEvent e)
	{
		string lobbyID = e.data.str;
		if (OnLobbyRemovedEvent != null) {
			OnLobbyRemovedEvent (lobbyID);
		}
	}

	public event LobbyHandler OnLobbyMemberCountChangedEvent;

	private void OnLobbyMemberCountChanged (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		LobbyObject lobbyObject = JsonMapper.ToObject<LobbyObject> (json);
		if (OnLobbyMemberCountChangedEvent != null) {
			OnLobbyMemberCountChangedEvent (lobbyObject);
		}
	}

	#endregion

	#region send message

	public delegate void GetLobbyMessageHandler (ChatMessageObject message);

	public event GetLobbyMessageHandler OnMessageReceivedEvent;

	public void SendMessage (string lobbyID, string message)
	{
		LobbyClientMessageObject messageObject = new LobbyClientMessageObject ();
		messageObject.r = lobbyID;
		messageObject.m = message;
		socket.EmitFromObject ("send_lobby_msg", messageObject);
	}

	private void OnMessageReceived (SocketIOEvent e)
	{
		string json = e.data.ToString ();
		var messageObject = JsonMapper.ToObject<ChatMessageObject> (json);
		if (OnMessageReceivedEvent != null) {
			OnMessageReceivedEvent (messageObject);
		}
	}
	#endregion

	#region ready and start

	public delegate void OnLobbyButtonClickedhandler (string uuid);

	public event OnLobbyButtonClickedhandler OnReadyEvent;

	public void Ready (string lobbyID)
	{
		var lobbyObject = new LobbyCountObject ();
		// Ready and Start reuse LobbyCountObject with a single lobby id in r.
		lobbyObject.r.Add (lobbyID);
		socket.EmitFromObject ("ready_lobby", lobbyObject);
	}

	private void OnReady (SocketIOEvent e)
	{
		string uuid = e.data.str;
		if (OnReadyEvent != null) {
			OnReadyEvent (uuid);
		}
	}

	public event OnLobbyButtonClickedhandler OnStartEvent;

	public void Start (string lobbyID)
	{
		var lobbyObject = new LobbyCountObject ();
		lobbyObject.r.Add (lobbyID);
		socket.EmitFromObject ("start_lobby", lobbyObject);
	}

	private void OnStart (SocketIOEvent e)
	{
		string uuid = e.data.str;
		if (OnStartEvent != null) {
			OnStartEvent (uuid);
		}
	}

	#endregion

	#region misc

	public string GetLevelRoomId (string levelId, string difficulty)
	{
		// Example: levelId "3" with difficulty "easy" returns "3:easy".
		return string.Format ("{0}:{1}", levelId, difficulty);
	}

	#endregion

	#region test

	/// <summary>
	/// This overload creates a lobby through an HTTP request instead of the socket; its success
	/// handler does nothing.
	/// </summary>
	public void CreateLobby (string lobbyID, Action[] callbacks)
	{
		// This shares the callback field, so a later request sent before this one finishes
		// overwrites it.
		requestCallbacks = callbacks;
		var apiCreateLobby = new APICreateLobby (lobbyID, LobbyCreatedCallback);
		Singleton<NetworkManager>.Instance.Send (apiCreateLobby);

	}

	private void LobbyCreatedCallback (APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		ProcessBackendResponse (backendResult, backendResultData, () =>
		{
		}, null, "Error when creating lobby");
	}

	#endregion

	#region leave/destroy lobby

	/// <summary>
	/// This overload sends an APIDestroyLobby HTTP request with the clan id and message timestamp,
	/// unlike the socket-based LeaveLobby(LobbyObject).
	/// </summary>
	public void LeaveLobby (string lobbyID, string clanID, string messageTimestamp, Action[] callbacks)
	{
		requestCallbacks = callbacks;
		APIDestroyLobby apiDestroyLobby = new APIDestroyLobby (lobbyID, clanID, messageTimestamp, LobbyDestroyedCallback);
		Singleton<NetworkManager>.Instance.Send (apiDestroyLobby);
	}

	private void LobbyDestroyedCallback (APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		ProcessBackendResponse (backendResult, backendResultData, () =>
		{
		}, null, "Error when destroying lobby");
	}

	#endregion
}

/// <summary>
/// Ready and Start fill r with one lobby id; GetLevelLobbyCount sends whatever the caller fills in.
/// </summary>
public class LobbyCountObject
{
	public List<string> r = new List<string> ();
}

/// <summary>
/// The field names are the JSON keys sent on create_lobby, so renaming a field changes the payload.
/// </summary>
public class CreateLobbyObject
{
	public string r;
	public LeaderCharacterObject l;
	public List<LobbyCharacterInfo> c = new List<LobbyCharacterInfo> ();
}

public class LeaderCharacterObject
{
	public int level;
	public string iuid;
	public string cms_id;
}

/// <summary>
/// Parsed from created, joined, left, added and member-count replies. Fields must match the
/// server's keys for LitJson to fill them.
/// </summary>
public class LobbyObject
{
	public string i;
	public string r;
	public int c;
	public string u;
	public string n;
	public LeaderCharacterObject l;
	/// <summary>
	/// Starts empty, so a reply without this key still gives an empty dictionary.
	/// </summary>
	public Dictionary<string,Member> m = new Dictionary<string,Member> ();
}

public class Member
{
	public string n;
	public string u;
	public List<LobbyCharacterInfo> c = new List<LobbyCharacterInfo> ();
}

public class LobbyListObject
{
	public string i;
	public string r;
	public int c;
	public string u;
	public string n;
	public LeaderCharacterObject l;
}

public class LobbyCharacterInfo
{
	public string cms_id;
	public string iuid;
	public int level;
}

/// <summary>
/// Sent on join_lobby with the lobby id in r, the join text in m and the team in c.
/// </summary>
public class JoinLobbyObject
{
	public string r;
	public string m;
	public List<LobbyCharacterInfo> c = new List<LobbyCharacterInfo> ();
}

/// <summary>
/// Used for both leave_lobby and send_lobby_msg.
/// </summary>
public class LobbyClientMessageObject
{
	public string r;
	public string m;
}

/// <summary>
/// Parsed from rcv_lobby_msg payloads.
/// </summary>
public class ChatMessageObject
{
	public string t;
	public string m;
	public string u;
	public string n;
	public string ty;
}
