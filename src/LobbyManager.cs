using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The co-op lobby and battle controller. It sits in the world map: creating or joining a lobby
/// opens the room dialog, whose slots it fills from the lobby's members. When the lobby starts, it
/// starts the level, keeps itself across the scene load and runs the battle's network session (the
/// host hosts it, a guest joins it as a client): the players' network objects, the owners of the
/// characters and what the players tell each other.
/// Instance is null where no world map has put one (a single-player battle), and a world map's own
/// replaces the one that came back from a battle.
/// </summary>
public class LobbyManager : UnityEngine.Networking.NetworkManager
{
	public enum GameMode
	{
		SetCharactersPosition,
		PrepareToFight,
		Win,
		Lose
	}

	public static LobbyManager Instance { get; private set; }

	/// <summary>
	/// Character slots of the room; the room dialog's own count replaces it once it is open.
	/// </summary>
	public int characterSlotCount = 5;

	public bool isHost;
	public GameMode gameMode;
	public CoopGameplayController gameplayController { get; set; }
	public CoopReviveController reviveController = new CoopReviveController();
	public List<PlayerCharacterUnit> characterUnits = new List<PlayerCharacterUnit>();

	private LobbyObject lobby;
	private bool isDummyLobby;
	private bool isStarting;
	private bool isMultiplayer;
	private HashSet<string> readyPlayers = new HashSet<string>();
	private MultiPlayerLobbyDialog lobbyDialog;

	private CoopPlayerControllerUNET localPlayer;
	private CoopPlayerControllerUNET spawnedLocalPlayer;
	private List<CoopPlayerControllerUNET> players = new List<CoopPlayerControllerUNET>();
	private Dictionary<int, CoopCharacterController> characterControllers = new Dictionary<int, CoopCharacterController>();
	private Dictionary<string, CoopCharacterCoordinates> characterCoordinates = new Dictionary<string, CoopCharacterCoordinates>();
	private TeamMemberPositioning teamMemberPositioning;
	private TeamBoardController board;
	private List<Action> randomSeedCallbacks = new List<Action>();

	/// <summary>
	/// The player's object is built in code: every side builds it by this asset id.
	/// </summary>
	private static readonly NetworkHash128 playerAssetId = NetworkHash128.Parse("c00b91a7e5d24f0c8a6b3e1f2d4c5b6a");

	/// <summary>
	/// Seconds of play a guest keeps trying to reach the host, and the host waits for its guests to
	/// join, from the battle scene's start (the other game loads the scene on its own time).
	/// </summary>
	public float joinTimeout = 120f;
	private float connectStartTime;

	void Awake()
	{
		dontDestroyOnLoad = false;
		if (Instance != null && Instance != this)
		{
			Destroy(Instance.gameObject);
		}
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		UnsubscribeLobbyEvents();
		StopNetworkSession();
	}

	public bool IsMultiplayerEnable()
	{
		return isMultiplayer;
	}

	#region Lobby

	/// <summary>
	/// Setting the lobby (the room dialog does on joins and leaves) redraws the slots.
	/// </summary>
	public LobbyObject Lobby
	{
		get { return lobby; }
		set
		{
			lobby = value;
			UpdateLobbySlots();
		}
	}

	/// <summary>
	/// Opens the room as its host. Without a lobby from the server, a local one holding only the
	/// player is made.
	/// </summary>
	public void CreateDummyLobby(LobbyObject lobby)
	{
		OpenLobby(lobby, true);
	}

	public void JoinDummyLobby(LobbyObject lobby)
	{
		OpenLobby(lobby, false);
	}

	private void OpenLobby(LobbyObject newLobby, bool host)
	{
		isHost = host;
		isDummyLobby = newLobby == null;
		isStarting = false;
		readyPlayers.Clear();
		this.lobby = newLobby ?? CreateLocalLobby(host);

		UnsubscribeLobbyEvents();
		ApiHandleService<LobbyService>.Instance.OnLobbyDestroyedEvent += OnLobbyDestroyed;
		ApiHandleService<LobbyService>.Instance.OnReadyEvent += OnPlayerReady;

		lobbyDialog = MultiPlayerLobbyDialog.Init(Utilities.GetDS());
		lobbyDialog.OnPlayButtonClick += StartCoopGame;
		lobbyDialog.LobbyDialogDestroyedEvent += OnLobbyDialogDestroyed;
		lobbyDialog.Show();
		StartCoroutine(SetLobbyModeAfterStart(lobbyDialog, host ? MultiPlayerLobbyDialog.LobbyMode.Host : MultiPlayerLobbyDialog.LobbyMode.Guest));
	}

	/// <summary>
	/// The dialog puts itself in Loading and its slots make their buttons afresh when they start,
	/// so the mode and the slots are set a frame later.
	/// </summary>
	private IEnumerator SetLobbyModeAfterStart(MultiPlayerLobbyDialog dialog, MultiPlayerLobbyDialog.LobbyMode mode)
	{
		yield return null;
		if (dialog != null)
		{
			dialog.SetLobbyMode(mode);
			UpdateLobbySlots();
		}
	}

	private LobbyObject CreateLocalLobby(bool host)
	{
		UserRO user = ApiHandleService<PlayerService>.Instance.player.user;
		PlayerCharacterRO leader = user.Leader;
		LeaderCharacterObject leaderObject = new LeaderCharacterObject();
		leaderObject.level = leader.Level;
		leaderObject.iuid = leader.iuid;
		leaderObject.cms_id = leader.itemInfo.id;

		LobbyCharacterInfo character = new LobbyCharacterInfo();
		character.cms_id = leaderObject.cms_id;
		character.iuid = leaderObject.iuid;
		character.level = leaderObject.level;

		Member member = new Member();
		member.n = user.username;
		member.u = user.uuid.ToString();
		member.c.Add(character);

		LobbyObject localLobby = new LobbyObject();
		localLobby.i = "local:" + member.u;
		LevelVO level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();
		localLobby.r = level != null ? ApiHandleService<LobbyService>.Instance.GetLevelRoomId(level.id, level.difficulty) : string.Empty;
		localLobby.u = host ? member.u : string.Empty;
		localLobby.n = host ? member.n : string.Empty;
		localLobby.l = leaderObject;
		localLobby.m[member.u] = member;
		localLobby.c = localLobby.m.Count;
		return localLobby;
	}

	/// <summary>
	/// Leaves the lobby on the lobby server (a local lobby has nothing to leave) and, in battle,
	/// ends the network session.
	/// </summary>
	public void LeaveLobby()
	{
		if (lobby != null && !isDummyLobby && !isMultiplayer)
		{
			ApiHandleService<LobbyService>.Instance.LeaveLobby(lobby);
		}
		UnsubscribeLobbyEvents();
		lobby = null;
		readyPlayers.Clear();
		StopNetworkSession();
	}

	private void UnsubscribeLobbyEvents()
	{
		ApiHandleService<LobbyService>.Instance.OnLobbyDestroyedEvent -= OnLobbyDestroyed;
		ApiHandleService<LobbyService>.Instance.OnReadyEvent -= OnPlayerReady;
	}

	/// <summary>
	/// The host has gone: there is nothing left to leave. Once the game starts, the host's leaving
	/// the lobby server (its world map closes the socket) ends the room, not the battle's members.
	/// </summary>
	private void OnLobbyDestroyed(string lobbyID)
	{
		if (lobby != null && lobby.i == lobbyID && !isStarting)
		{
			lobby = null;
			readyPlayers.Clear();
		}
	}

	private void OnPlayerReady(string uuid)
	{
		readyPlayers.Add(uuid);
	}

	/// <summary>
	/// A room closed by the player (or by the lobby's end) leaves the lobby; one closed because the
	/// game starts does not.
	/// </summary>
	private void OnLobbyDialogDestroyed()
	{
		lobbyDialog = null;
		if (!isStarting)
		{
			LeaveLobby();
		}
	}

	public string[] GetGuestsPlayers()
	{
		if (lobby == null)
		{
			return new string[0];
		}
		return lobby.m.Keys.Where(uuid => uuid != lobby.u).ToArray();
	}

	public bool HasEmptySlot()
	{
		return GetSlotItems().Any(slot => slot is EmptySlotItem);
	}

	/// <summary>
	/// True once every guest has said ready.
	/// </summary>
	public bool IsPlayersReady()
	{
		string[] guests = GetGuestsPlayers();
		return guests.Length > 0 && guests.All(uuid => readyPlayers.Contains(uuid));
	}

	public void UpdateLobbySlots()
	{
		if (lobbyDialog == null)
		{
			return;
		}
		lobbyDialog.UpdateLobbyList(GetSlotItems());
	}

	/// <summary>
	/// The members' characters take the slots in turn, the host's first; the slots left over are
	/// empty.
	/// </summary>
	private List<SlotItemAbstract> GetSlotItems()
	{
		if (lobbyDialog != null && lobbyDialog.characterCoopItems != null && lobbyDialog.characterCoopItems.Count > 0)
		{
			characterSlotCount = lobbyDialog.characterCoopItems.Count;
		}

		List<SlotItemAbstract> slots = new List<SlotItemAbstract>();
		if (lobby != null)
		{
			List<Member> members = lobby.m.Values.OrderBy(member => member.u == lobby.u ? 0 : 1).ToList();
			string localUuid = ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString();
			int maxCharacters = members.Count == 0 ? 0 : members.Max(member => member.c.Count);
			for (int i = 0; i < maxCharacters && slots.Count < characterSlotCount; i++)
			{
				foreach (Member member in members)
				{
					if (i >= member.c.Count || slots.Count >= characterSlotCount)
					{
						continue;
					}
					LobbyCharacterInfoVO info = GetCharacterInfo(member, member.c[i]);
					bool memberIsHost = member.u == lobby.u;
					bool own = member.u == localUuid;
					if (memberIsHost)
					{
						slots.Add(own ? (SlotItemAbstract)new HostSlotItemForOwner(info) : new HostSlotItem(info));
					}
					else
					{
						slots.Add(own ? (SlotItemAbstract)new GuestSlotItemForOwner(info) : new GuestSlotItem(info));
					}
				}
			}
		}
		while (slots.Count < characterSlotCount)
		{
			slots.Add(new EmptySlotItem());
		}
		return slots;
	}

	private LobbyCharacterInfoVO GetCharacterInfo(Member member, LobbyCharacterInfo character)
	{
		LobbyCharacterInfoVO info = new LobbyCharacterInfoVO();
		info.character_cms_id = character.cms_id;
		info.level = character.level;
		info.iuid = character.iuid;
		info.owner_id = int.Parse(member.u);
		info.playerName = member.n;
		return info;
	}

	/// <summary>
	/// The characters that take part in the battle, in slot order.
	/// </summary>
	public List<PlayerCharacterRO> GetPlayerCharacterList()
	{
		List<PlayerCharacterRO> characters = new List<PlayerCharacterRO>();
		foreach (SlotItemAbstract slot in GetSlotItems())
		{
			PlayerCharacterRO character = slot.GetPlayerCharacter();
			if (character != null)
			{
				characters.Add(character);
			}
		}
		return characters;
	}

	private string GetPlayerName(int uuid)
	{
		if (lobby != null && lobby.m.ContainsKey(uuid.ToString()))
		{
			return lobby.m[uuid.ToString()].n;
		}
		return string.Empty;
	}

	#endregion

	#region Start

	/// <summary>
	/// The lobby has started (every member hears it): the level is started on the backend, then the
	/// battle scene is loaded with this object kept.
	/// </summary>
	private void StartCoopGame()
	{
		if (isStarting || lobby == null)
		{
			return;
		}
		isStarting = true;
		string levelId = ApiHandleService<LevelService>.Instance.playLevelId;
		ApiHandleService<LevelCookerService>.Instance.StartCoopLevel(levelId, new Action[] { OnCoopLevelStarted, OnCoopLevelFailed });
	}

	private void OnCoopLevelStarted()
	{
		isMultiplayer = true;
		DontDestroyOnLoad(gameObject);
		UnsubscribeLobbyEvents();
		if (lobbyDialog != null)
		{
			lobbyDialog.CloseAllDialogs();
		}
		SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGamePlay, false);
	}

	private void OnCoopLevelFailed()
	{
		isStarting = false;
		ConsoleLog.LogError("LobbyManager >> the co-op level did not start: " + ApiHandleService<LevelCookerService>.Instance.currentErrorMessage);
		if (lobbyDialog != null)
		{
			lobbyDialog.CloseAllDialogs();
		}
		else
		{
			LeaveLobby();
		}
	}

	/// <summary>
	/// The battle scene starts the session; any other scene after it ends the co-op game, and the
	/// scene's own LobbyManager (if it has one) takes over.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (!isMultiplayer)
		{
			return;
		}
		if (Application.loadedLevelName == AppConfig.Scenes.SceneGamePlay.sceneName)
		{
			StartCoroutine(StartNetworkSession());
		}
		else
		{
			Destroy(gameObject);
		}
	}

	#endregion

	#region Network session

	/// <summary>
	/// Starts the session (hosting it or joining it); each player's object, once up, joins the
	/// players the barriers wait for. The battle is built once every player has the level loaded
	/// and the host's random seed.
	/// </summary>
	private IEnumerator StartNetworkSession()
	{
		yield return null;

		connectStartTime = Time.time;
		if (isHost)
		{
			StartHost();
		}
		else
		{
			StartClient();
		}
		Singleton<CoopNetworkService>.Instance.Initialize(NetworkServer.active);

		while (spawnedLocalPlayer == null)
		{
			yield return null;
		}
		localPlayer = spawnedLocalPlayer;
		localPlayer.CallCmdSetOwner(ApiHandleService<PlayerService>.Instance.player.user.uuid);
		localPlayer.InitNetworkCommands();
		localPlayer.UnetController.InitSingleNetworkCommands(localPlayer.isLocalPlayer);

		// A guest's states count once the server has told it whose its object is; the host's barriers
		// wait for the players that have joined, so it waits for every guest of the room first.
		while (localPlayer != null && localPlayer.OwnerID == 0)
		{
			yield return null;
		}
		while (isHost && players.Count < GetGuestsPlayers().Length + 1 && Time.time - connectStartTime < joinTimeout)
		{
			yield return null;
		}

		Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.LoadLevel, delegate
		{
			SyncRandomSeed(delegate
			{
				LevelInitializer levelInitializer = FindObjectOfType<LevelInitializer>();
				levelInitializer.InitLevel();
			});
		});
	}

	/// <summary>
	/// This player's object is up; the session takes it over once the network service is ready.
	/// </summary>
	public void LocalPlayerStarted(CoopPlayerControllerUNET player)
	{
		spawnedLocalPlayer = player;
	}

	/// <summary>
	/// Each connection's player is a co-op player object; it carries the asset id that a remote
	/// client builds its copy by.
	/// </summary>
	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{
		GameObject player = SpawnPlayer(Vector3.zero, playerAssetId);
		ClientScene.RegisterPrefab(player, playerAssetId);
		NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
	}

	public override void OnStartClient(NetworkClient client)
	{
		ClientScene.RegisterSpawnHandler(playerAssetId, SpawnPlayer, UnspawnPlayer);
	}

	private GameObject SpawnPlayer(Vector3 position, NetworkHash128 assetId)
	{
		GameObject player = new GameObject("CoopPlayer");
		player.transform.position = position;
		player.AddComponent<NetworkIdentity>();
		player.AddComponent<CoopPlayerControllerUNET>();
		return player;
	}

	private void UnspawnPlayer(GameObject spawned)
	{
		Destroy(spawned);
	}

	/// <summary>
	/// Server side: a player's object has said whose it is.
	/// </summary>
	public void PlayerJoined(CoopPlayerControllerUNET player)
	{
		if (!players.Contains(player))
		{
			players.Add(player);
		}
		List<string> charactersIuid = new List<string>();
		string uuid = player.OwnerID.ToString();
		if (lobby != null && lobby.m.ContainsKey(uuid))
		{
			charactersIuid = lobby.m[uuid].c.Select(character => character.iuid).ToList();
		}
		player.InitNetworkPlayer(charactersIuid);
		Singleton<CoopNetworkService>.Instance.OverrideCharacters(player.OwnerID, charactersIuid);
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		foreach (CoopPlayerControllerUNET player in players.ToArray())
		{
			if (player != null && player.connectionToClient == conn)
			{
				players.Remove(player);
				PlayerDisconnected(player.OwnerID);
			}
		}
		base.OnServerDisconnect(conn);
	}

	/// <summary>
	/// A guest has lost the host.
	/// </summary>
	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect(conn);
		// Before its player is up, a guest tries again a second later: the host may not listen yet.
		if (!isHost && isMultiplayer && spawnedLocalPlayer == null && Time.time - connectStartTime < joinTimeout)
		{
			StartCoroutine(RetryConnect());
			return;
		}
		if (!isHost && gameplayController != null)
		{
			gameplayController.Disconnect();
		}
	}

	private IEnumerator RetryConnect()
	{
		yield return new WaitForSeconds(1f);
		if (isMultiplayer && !isNetworkActive)
		{
			StartClient();
		}
	}

	private void StopNetworkSession()
	{
		foreach (CoopPlayerControllerUNET player in players)
		{
			if (player != null)
			{
				Destroy(player.gameObject);
			}
		}
		players.Clear();
		if (localPlayer != null)
		{
			Destroy(localPlayer.gameObject);
		}
		localPlayer = null;
		spawnedLocalPlayer = null;
		if (isNetworkActive)
		{
			if (isHost)
			{
				StopHost();
			}
			else
			{
				StopClient();
			}
		}
	}

	public CoopPlayerControllerUNET GetLocalPlayer()
	{
		return localPlayer;
	}

	/// <summary>
	/// Server side of the barriers: every player's object tells its own client the state.
	/// </summary>
	public void SendStateToAll(WaitState waitState)
	{
		foreach (CoopPlayerControllerUNET player in players)
		{
			if (player != null)
			{
				player.SendStateToClient(waitState);
			}
		}
	}

	/// <summary>
	/// The host picks a seed and every player, the host too, takes it before the callback runs.
	/// </summary>
	public void SyncRandomSeed(Action callback)
	{
		randomSeedCallbacks.Add(callback);
		if (isHost && localPlayer != null)
		{
			localPlayer.CallRpcSyncRandomSeed(new System.Random().Next());
		}
	}

	public void RandomSeedReceived(int seed)
	{
		CSharpSingleton<RandomService>.Instance.Seed = seed;
		List<Action> callbacks = new List<Action>(randomSeedCallbacks);
		randomSeedCallbacks.Clear();
		foreach (Action callback in callbacks)
		{
			callback();
		}
	}

	/// <summary>
	/// A guest has left the battle: the barriers stop waiting for them, and the host is told.
	/// </summary>
	private void PlayerDisconnected(int uuid)
	{
		CoopNetworkService coopNetworkService = Singleton<CoopNetworkService>.Instance;
		if (coopNetworkService.playersManager != null && coopNetworkService.playersManager.players.Exists(p => p.uuid == uuid))
		{
			coopNetworkService.RaisePlayerDisconnected(uuid);
		}
		if (gameplayController != null)
		{
			gameplayController.PlayerLeftTheGame(GetPlayerName(uuid));
		}
	}

	#endregion

	#region Battle

	public void ChangeGameMode(GameMode mode)
	{
		gameMode = mode;
		if (mode == GameMode.SetCharactersPosition)
		{
			foreach (CoopCharacterController controller in characterControllers.Values)
			{
				controller.SetReadyToAttack(false);
			}
			SetupFeedback();
		}
	}

	public void SetupInitialCharacterCoordinates(string iuid, int x, int y)
	{
		characterCoordinates[iuid] = new CoopCharacterCoordinates(iuid, x, y);
	}

	/// <summary>
	/// Records where the unit stands; false when that is where it stood already.
	/// </summary>
	public bool UpdateCharacterCoordinates(PlayerCharacterUnit unit)
	{
		CoopCharacterCoordinates coordinates;
		if (characterCoordinates.TryGetValue(unit.IUID, out coordinates) && coordinates.CoordinateX == unit.unitPosition.x && coordinates.CoordinateY == unit.unitPosition.y)
		{
			return false;
		}
		SetupInitialCharacterCoordinates(unit.IUID, unit.unitPosition.x, unit.unitPosition.y);
		return true;
	}

	/// <summary>
	/// Moves another player's character where its owner put it; a character standing there takes
	/// its old place.
	/// </summary>
	public void ApplyCharacterCoordinates(string iuid, int x, int y)
	{
		PlayerCharacterUnit unit = characterUnits.Find(u => u != null && u.IUID == iuid);
		if (unit == null || board == null)
		{
			return;
		}
		SetupInitialCharacterCoordinates(iuid, x, y);
		if (unit.unitPosition.x == x && unit.unitPosition.y == y)
		{
			return;
		}
		IntVector2 previousPosition = unit.unitPosition;
		List<BaseGameUnit> displaced = board.AddUnitAtPosition(unit, new IntVector2(x, y), true);
		teamMemberPositioning.MoveToPosition(unit);
		foreach (BaseGameUnit other in displaced)
		{
			board.AddUnitAtPosition(other, previousPosition, true);
			teamMemberPositioning.MoveToPosition(other);
		}
	}

	/// <summary>
	/// Gives every owner among the team a controller of their characters.
	/// </summary>
	public void InitializeNetworkCharacterControllers(TeamMemberPositioning teamMemberPositioning, TeamBoardController board, List<PlayerCharacterUnit> teamUnits)
	{
		this.teamMemberPositioning = teamMemberPositioning;
		this.board = board;
		characterUnits = new List<PlayerCharacterUnit>(teamUnits);
		characterControllers.Clear();
		foreach (PlayerCharacterUnit unit in teamUnits)
		{
			CoopCharacterController controller;
			if (!characterControllers.TryGetValue(unit.ownerID, out controller))
			{
				controller = new GameObject("CoopCharacterController " + unit.ownerID).AddComponent<CoopCharacterController>();
				controller.Init(unit.ownerID);
				characterControllers[unit.ownerID] = controller;
			}
			controller.myUnits[unit.IUID] = unit;
			unit.coopController = controller;
		}
	}

	/// <summary>
	/// Marks each character and its ability button with its owner; only the player's own buttons
	/// can be used.
	/// </summary>
	public void SetupUnits()
	{
		int localUuid = ApiHandleService<PlayerService>.Instance.player.user.uuid;
		foreach (PlayerCharacterUnit unit in characterUnits)
		{
			if (unit.AbilityButton != null)
			{
				unit.AbilityButton.InitButtonForCoop(GetPlayerName(unit.ownerID), unit.ownerID == localUuid);
			}
		}
		SetupFeedback();
	}

	private void SetupFeedback()
	{
		foreach (PlayerCharacterUnit unit in characterUnits)
		{
			if (unit != null && unit.coopFeedback != null)
			{
				unit.coopFeedback.SetupFeedback(unit.ownerID, GetPlayerName(unit.ownerID));
			}
		}
	}

	/// <summary>
	/// The local player is ready to fight; every player sees it over those characters.
	/// </summary>
	public void PressAttackButton()
	{
		if (localPlayer != null)
		{
			localPlayer.CallCmdReadyToAttack(localPlayer.OwnerID);
		}
	}

	/// <summary>
	/// An owner's ability pick, on every player.
	/// </summary>
	public void AbilitySelected(string iuid)
	{
		foreach (CoopCharacterController controller in characterControllers.Values)
		{
			controller.ActivateAbility(iuid);
		}
	}

	public void SetPlayerReadyToAttack(int uuid)
	{
		CoopCharacterController controller;
		if (!characterControllers.TryGetValue(uuid, out controller))
		{
			return;
		}
		controller.SetReadyToAttack(true);
		foreach (PlayerCharacterUnit unit in controller.myUnits.Values)
		{
			if (unit != null && unit.coopFeedback != null)
			{
				unit.coopFeedback.SetupIsReady();
			}
		}
	}

	#endregion
}
