/*
 * Player network object that carries wait-state messages between clients and the server.
 * SendStateToServer issues a Command whose server handler raises RequestForStateReceived on
 * CoopNetworkService. SendStateToClient issues a ClientRpc that raises StateReceived on the local
 * player's instance only. The region at the end does the message plumbing. The static constructor
 * registers one invoker per message id, and the Call methods write the id, the object's netId and
 * then the arguments. The Invoke methods read the arguments back in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class GameplayPlayerControllerUNET : NetworkBehaviour, IPlayerControllerUNETable
{
	BasePlayerControllerUNET unetController;
	
	protected int ownerID;

	/// <summary>
	/// Created on first access, so OnDestroy and the init methods share one
	/// BasePlayerControllerUNET per behaviour.
	/// </summary>
	public BasePlayerControllerUNET UnetController
	{
		get
		{
			if (unetController == null)
			{
				unetController = new BasePlayerControllerUNET(this);
			}

			return unetController;
		}
	}

	public void InitNetworkPlayer(List<string> charactersIuid)
	{
		UnetController.InitNetworkPlayer(ownerID);
	}

	public void InitNetworkCommands()
	{
		UnetController.InitNetworkCommands(isLocalPlayer);
	}

    public void SendStateToServer(int uuid, WaitState waitState)
    {
        CallCmdSendState(uuid, waitState);
    }

    public void SendStateToClient(WaitState waitState)
    {
        CallRpcSendState(waitState);
        
    }
    
    #region SendState
    
    [Command]
    public void CmdSendState(int uuid, WaitState waitState)
    {
        CoopNetworkService.Instance.RaiseRequestForStateReceived(uuid, waitState);
    }
    
    [ClientRpc]
    public void RpcSendState(WaitState waitState)
    {
        // Each client's copy of every player object receives the RPC; the isLocalPlayer check lets
        // only the copy that client owns raise StateReceived, so the event fires once per client.
        if (isLocalPlayer)
        {
            CoopNetworkService.Instance.RaiseStateReceived(waitState);
        }
    }
    
    #endregion SendState
    

	protected virtual void OnDestroy()
	{
		UnetController.UnsubscribeListeners(isLocalPlayer);
	}
	

	

	
	
	#region UNetVersionStuff

	void UNetVersion()
	{
	}

	/// <summary>
	/// Reads uuid as a packed uint and then the state as an Int32, the same order CallCmdSendState
	/// writes them; a change on one side must be mirrored on the other.
	/// </summary>
	protected static void InvokeCmdCmdSendState(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdSendState called on client.");
		}
		else
			((GameplayPlayerControllerUNET) obj).CmdSendState((int) reader.ReadPackedUInt32(), (WaitState) reader.ReadInt32());
	}

	public void CallCmdSendState(int uuid, WaitState waitState)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdSendState called on server.");
		}
		else
		{
			// On a host the server is local, so the command runs directly instead of being
			// serialized and sent.
			if (isServer)
			{
				this.CmdSendState(uuid, waitState);
			}
			else
			{
				var networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)5);
				networkWriter.WritePackedUInt32((uint)kCmdCmdSendState);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)uuid);
				networkWriter.Write((int)waitState);
				SendCommandInternal(networkWriter, 0, "CmdSendState");
			}
		}
	}

	protected static void InvokeRpcRpcSendState(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendState called on server.");
		}
		else
			((GameplayPlayerControllerUNET) obj).RpcSendState((WaitState) reader.ReadInt32());
	}

	public void CallRpcSendState(WaitState waitState)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSendState called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSendState);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write((int)waitState);
			SendRPCInternal(networkWriter, 0, "RpcSendState");
		}
	}

	/// <summary>
	/// Registers the command and RPC invokers under their ids, so incoming messages that carry
	/// those ids reach InvokeCmdCmdSendState and InvokeRpcRpcSendState.
	/// </summary>
	static GameplayPlayerControllerUNET()
	{
		kCmdCmdSendState = 444239006;
		NetworkBehaviour.RegisterCommandDelegate(typeof(GameplayPlayerControllerUNET), kCmdCmdSendState, InvokeCmdCmdSendState);
		kRpcRpcSendState = -1148692088;
		NetworkBehaviour.RegisterRpcDelegate(typeof(GameplayPlayerControllerUNET), kRpcRpcSendState, InvokeRpcRpcSendState);
		NetworkCRC.RegisterBehaviour("GameplayPlayerControllerUNET", 0);
	}

	/// <summary>
	/// There are no synced fields: serialization writes nothing and reports no change.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		return false;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
	}

	private static int kCmdCmdSendState;
	private static int kRpcRpcSendState;

    

	#endregion
}
