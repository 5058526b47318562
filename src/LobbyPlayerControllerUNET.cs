/*
 * A networked lobby player that learns its owner's uuid through a synced variable. It then sets up
 * the shared player controller and the character overrides once, and fetches profile data when the
 * owner is not the local user. It also carries wait states in both directions: CmdSendState goes
 * from client to server, and RpcSendState goes from server to clients, where only the local player
 * raises the received state.
 */
using UnityEngine.Networking;
using System.Collections.Generic;

public class LobbyPlayerControllerUNET : NetworkLobbyPlayer, IPlayerControllerUNETable
{
	#region core game vars

	private BasePlayerControllerUNET unetController;

	public BasePlayerControllerUNET UnetController
	{
		get
		{
			// Created on first access, so OnDestroy and the init methods work in whichever order
			// they run.
			if (unetController == null) {
				return unetController = new BasePlayerControllerUNET (this);
			}
			return unetController;
		}
	}

	#endregion
	
	#region networked vars

	[SyncVar(hook="OnUuidUpdated")]
	public int ownerUuid;

	#endregion

	#region class methods

	private bool clientInited;

	protected void OnUuidUpdated (int uuid)
	{
		// Zero, the default before sync, is ignored. clientInited makes this setup run only once
		// per object.
		if (uuid > 0 && !clientInited) {
			// When a SyncVar has a hook, UNET does not assign the field itself, so the hook stores
			// the value.
			ownerUuid = uuid;
			
			//Init character info
			InitNetworkPlayer (new List<string> ());

			clientInited = true;

			bool isLocalUser = ApiHandleService<PlayerService>.Instance.player.user.uuid == uuid;
			if (!isLocalUser) {
				var request = new ProfileRequestManager ();
				request.GetPlayerInfo (ownerUuid, GetPlayerInfoCompleted);
			}
		}
	}
	
	private void GetPlayerInfoCompleted (bool success, string errorMessage, PlayerRO player)
	{
		if (success) {
			// Any existing entry with the same uuid is removed from otherPlayers before the
			// fetched profile is added.
			PlayerRO playerInService = ApiHandleService<PlayerService>.Instance.otherPlayers.Find ((PlayerRO p) => {
				return p.user.uuid == player.user.uuid;
			});
			ApiHandleService<PlayerService>.Instance.RemovePlayer (playerInService);
			ApiHandleService<PlayerService>.Instance.AddOtherPlayer (player);
		}
	}

	public void InitNetworkPlayer (List<string> charactersIuid)
	{
		UnetController.InitNetworkPlayer (ownerUuid);
		
		Singleton<CoopNetworkService>.Instance.OverrideCharacters (ownerUuid, charactersIuid);
	}
	
	public void InitNetworkCommands ()
	{
		UnetController.InitSingleNetworkCommands (isLocalPlayer);
	}

	#endregion
	
	#region network state

	public void SendStateToServer (int uuid, WaitState waitState)
	{
		CmdSendState (uuid, waitState);
	}

	public void SendStateToClient (WaitState waitState)
	{
		RpcSendState (waitState);
	}

	[Command]
	public void CmdSendState (int uuid, WaitState waitState)
	{
		Singleton<CoopNetworkService>.Instance.RaiseRequestForStateReceived (uuid, waitState);
	}

	[ClientRpc]
	public void RpcSendState (WaitState waitState)
	{
		// The RPC runs on every client's copy of this object; this check lets only the owning
		// client raise the event.
		if (isLocalPlayer) {
			Singleton<CoopNetworkService>.Instance.RaiseStateReceived (waitState);
		}
	}

	#endregion

	protected virtual void OnDestroy ()
	{
		UnetController.UnsubscribeListeners (isLocalPlayer);
	}
}
