/*
 * Central event hub for co-op networking. Transport components call the Raise methods, which
 * resolve the player through the attached CoopPlayersManager where needed and forward to whatever
 * handlers are subscribed. Initialize must run before any Raise call. It destroys the old player
 * manager and wait-state controller, clears the subscribers of every event and adds a fresh player
 * manager. It adds a server wait-state controller only when isServer is true, then subscribes
 * ClientWaitService again. Outgoing sends carry the local player's uuid and are skipped while that
 * player is not registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoopNetworkService : Singleton<CoopNetworkService>
{
	public delegate void PlayerConnectedHandler(NetworkPlayer player);

	public delegate void PlayerDisconnectedHandler(NetworkPlayer player);

	public delegate void RequestForStateReceivedHandler(NetworkPlayer sender, WaitState waitState);

	public delegate void BroadcastStateHandler(WaitState waitState);

	public delegate void SendStateHandler(int uuid, WaitState waitState);

	public delegate void StateReceivedHandler(WaitState waitState);

	public delegate void RequestForCharPositionReceivedHandler(NetworkPlayer uuid, IntVector2 position);

	public delegate void SendCharPositionHandler(int uuid, IntVector2 position);

	public delegate void BroadcastCharPositionHandler();

	public delegate void CharPositionReceivedHandler();

	public event PlayerConnectedHandler PlayerConnected;

	public event PlayerDisconnectedHandler PlayerDisconnected;

	public event RequestForStateReceivedHandler RequestForStateReceived;

	public event BroadcastStateHandler BroadcastState;

	public event SendStateHandler SendState;

	public event StateReceivedHandler StateReceived;

	public event RequestForCharPositionReceivedHandler RequestForCharPositionReceived;

	public event SendCharPositionHandler SendCharPosition;

	public event BroadcastCharPositionHandler BroadcastCharPosition;

	public event CharPositionReceivedHandler CharPositionReceived;

	/// <summary>
	///     Обязатено нужно вызвать перед инициализацией Battle/BattlePlayback/Whatever..
	/// </summary>
	/// <param name="isServer">true - если мы есть сервер</param>
	public void Initialize(bool isServer = false)
	{
		if (playersManager != null)
		{
			playersManager.players.Clear();
			GameObject.Destroy(playersManager);
		}

		if (serverWaitStateController != null)
		{
			serverWaitStateController.RemoveAllStateObjects();
			GameObject.Destroy(serverWaitStateController);
		}

		// Subscribers are cleared before the new ServerWaitStateController is added because its
		// Awake subscribes during AddComponent; clearing afterwards would drop those handlers.
		BroadcastState = null;
		PlayerConnected = null;
		PlayerDisconnected = null;
		RequestForStateReceived = null;
		SendState = null;
		StateReceived = null;
		RequestForCharPositionReceived = null;
		SendCharPosition = null;
		BroadcastCharPosition = null;
		CharPositionReceived = null;
		playersManager = gameObject.AddComponent<CoopPlayersManager>();
		if (isServer)
		{
			serverWaitStateController = gameObject.AddComponent<ServerWaitStateController>();
		}

		// Runs after the events were cleared, so ClientWaitService attaches exactly one
		// StateReceived handler.
		ClientWaitService.Instance.Initialize();
	}

	public void RaisePlayerConnected(NetworkPlayer player)
	{
		if (playersManager == null)
		{
			ConsoleLog.LogError("[CoopNetworkService] you forget to Init CoopNetworkService!");
		}

		// AddPlayer returns the stored player when the uuid is already known, so a repeated
		// connect raises PlayerConnected with the existing instance instead of adding a duplicate.
		var addedPlayer = playersManager.AddPlayer(player);
		if (PlayerConnected != null && addedPlayer != null)
		{
			PlayerConnected(addedPlayer);
		}
	}

	/// <summary>
	/// The event fires before removal so handlers can still match the player; an unknown uuid
	/// raises nothing and removes nothing.
	/// </summary>
	public void RaisePlayerDisconnected(int uuid)
	{
		var player = playersManager.GetPlayer(uuid);
		if (PlayerDisconnected != null && player != null)
		{
			PlayerDisconnected(player);
		}

		if (player != null)
		{
			playersManager.RemovePlayer(player);
		}
	}

	public void OverrideCharacters(int uuid, List<string> iuid)
	{
		if (playersManager != null)
		{
			playersManager.OverrideCharacters(uuid, iuid);
		}
	}

	public void RaiseRequestForStateReceived(int uuid, WaitState waitState)
	{
		var player = playersManager.GetPlayer(uuid);
		if (RequestForStateReceived != null)
		{
			RequestForStateReceived(player, waitState);
		}
	}

	public void RaiseBroadcastState(WaitState waitState)
	{
		if (BroadcastState != null)
		{
			BroadcastState(waitState);
		}
	}

	/// <summary>
	/// Sends are tagged with the local player's uuid; nothing is sent until RaisePlayerConnected
	/// has registered that player.
	/// </summary>
	public void RaiseSendState(WaitState waitState)
	{
		var player = playersManager.GetCurrentPlayer();
		if (SendState != null && player != null)
		{
			SendState(player.uuid, waitState);
		}
	}

	public void RaiseStateReceived(WaitState waitState)
	{
		if (StateReceived != null)
		{
			StateReceived(waitState);
		}
	}

	public void RaiseRequestForCharPositionReceived(int uuid, IntVector2 position)
	{
		var player = playersManager.GetPlayer(uuid);
		if (RequestForCharPositionReceived != null)
		{
			RequestForCharPositionReceived(player, position);
		}
	}

	public void RaiseCharPosition(IntVector2 position)
	{
		var player = playersManager.GetCurrentPlayer();
		if (SendCharPosition != null && player != null)
		{
			SendCharPosition(player.uuid, position);
		}
	}

	public void RaiseBroadcastCharPosition()
	{
		if (BroadcastCharPosition != null)
		{
			BroadcastCharPosition();
		}
	}

	public void RaiseCharPositionReceived()
	{
		if (CharPositionReceived != null)
		{
			CharPositionReceived();
		}
	}

	/// <summary>
	/// Both fields are replaced on each Initialize; the wait-state controller stays null unless
	/// Initialize was called with isServer true.
	/// </summary>
	public CoopPlayersManager playersManager;
	public ServerWaitStateController serverWaitStateController;
}
