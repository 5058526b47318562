/*
 * Networks one co-op player's object in battle. Gameplay code calls the Call methods: on a pure
 * client they write the arguments and send them, and on the host they run the method directly. A
 * Command runs on the server and only relays its arguments through the matching ClientRpc, whose
 * handler on each client hands them to LobbyManager. The random seed and revive have only the RPC
 * side, so only the server starts them. GetUnits and PrepareToFight pick characters by the owner
 * id that CmdSetOwner and RpcSetOwner set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// A co-op player's network object in battle: owns that player's characters, tells the others where
/// they stand before a fight and when the player is ready, and carries the host's random seed and
/// revive to every player.
/// </summary>
public class CoopPlayerControllerUNET : GameplayPlayerControllerUNET
{
	/// <summary>
	/// Read-only here: the server sets the value in CmdSetOwner and each client copy sets it in
	/// RpcSetOwner.
	/// </summary>
	public int OwnerID
	{
		get { return ownerID; }
	}

	/// <summary>
	/// Runs only on the client that owns this object, which is how LobbyManager learns which
	/// controller is the local one.
	/// </summary>
	public override void OnStartLocalPlayer()
	{
		LobbyManager.Instance.LocalPlayerStarted(this);
	}

	#region Units

	/// <summary>
	/// The owner's characters that are still alive.
	/// </summary>
	public List<PlayerCharacterUnit> GetUnits()
	{
		List<PlayerCharacterUnit> units = new List<PlayerCharacterUnit>();
		// The shared list holds every player's characters; entries that are null, belong to
		// another owner or are dead are skipped, so the result may be empty.
		foreach (PlayerCharacterUnit unit in LobbyManager.Instance.characterUnits)
		{
			if (unit != null && unit.ownerID == ownerID && !unit.IsDead)
			{
				units.Add(unit);
			}
		}
		return units;
	}

	public bool IsSomebodyALive()
	{
		// Builds the whole list on each call, so it costs one pass over all characters.
		return GetUnits().Count > 0;
	}

	/// <summary>
	/// Every player has finished positioning: the moved characters' coordinates go to everyone, and
	/// the fight starts once all players have sent theirs.
	/// </summary>
	public void PrepareToFight()
	{
		foreach (PlayerCharacterUnit unit in GetUnits())
		{
			// Only characters for which UpdateCharacterCoordinates returns true are sent, so a
			// character that was not moved causes no traffic.
			if (LobbyManager.Instance.UpdateCharacterCoordinates(unit))
			{
				CallCmdSetCoordinates(unit.IUID, unit.unitPosition.x, unit.unitPosition.y);
			}
		}

		// The wait starts even when no coordinates were sent, since every player has to report
		// before anyone fights.
		Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.Fight, delegate
		{
			LobbyManager.Instance.gameplayController.Fight();
		});
	}

	#endregion

	#region Commands

	/// <summary>
	/// The player's object says whose it is: the server counts the player in and tells every copy.
	/// </summary>
	[Command]
	public void CmdSetOwner(int uuid)
	{
		// The owner is set before PlayerJoined so that LobbyManager reads the right id from this
		// object.
		ownerID = uuid;
		LobbyManager.Instance.PlayerJoined(this);
		CallRpcSetOwner(uuid);
	}

	/// <summary>
	/// Each client's copy takes its owner; a remote client counts the player in on its side too (the
	/// server has in CmdSetOwner), so that its own states reach the server.
	/// </summary>
	[ClientRpc]
	public void RpcSetOwner(int uuid)
	{
		ownerID = uuid;
		if (!isServer)
		{
			InitNetworkPlayer(new List<string>());
		}
	}

	/// <summary>
	/// The server does not apply the coordinates here; on the host they arrive through the RPC like
	/// on every other client.
	/// </summary>
	[Command]
	public void CmdSetCoordinates(string iuid, int x, int y)
	{
		CallRpcSetCoordinates(iuid, x, y);
	}

	[ClientRpc]
	public void RpcSetCoordinates(string iuid, int x, int y)
	{
		LobbyManager.Instance.ApplyCharacterCoordinates(iuid, x, y);
	}

	/// <summary>
	/// Relays the ready flag to every client; the player id travels as sent and is not compared
	/// with this object's owner.
	/// </summary>
	[Command]
	public void CmdReadyToAttack(int uuid)
	{
		CallRpcReadyToAttack(uuid);
	}

	[ClientRpc]
	public void RpcReadyToAttack(int uuid)
	{
		LobbyManager.Instance.SetPlayerReadyToAttack(uuid);
	}

	/// <summary>
	/// The owner has picked an ability of one of their characters: every player activates it.
	/// </summary>
	[Command]
	public void CmdSelectAbility(string iuid)
	{
		CallRpcSelectAbility(iuid);
	}

	[ClientRpc]
	public void RpcSelectAbility(string iuid)
	{
		LobbyManager.Instance.AbilitySelected(iuid);
	}

	/// <summary>
	/// Has no Command counterpart, so only code running on the server can start it through
	/// CallRpcSyncRandomSeed.
	/// </summary>
	[ClientRpc]
	public void RpcSyncRandomSeed(int seed)
	{
		LobbyManager.Instance.RandomSeedReceived(seed);
	}

	/// <summary>
	/// Started by the host through CoopReviveController, so every client revives at the same time.
	/// </summary>
	[ClientRpc]
	public void RpcReviveCharacters()
	{
		LobbyManager.Instance.reviveController.ReviveCharacters();
	}

	#endregion

	#region UNetVersionStuff

	/// <summary>
	/// The dispatcher registered for this command: it reads the arguments in the order
	/// CallCmdSetOwner wrote them. If no server is active it logs and drops the message.
	/// </summary>
	protected static void InvokeCmdCmdSetOwner(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdSetOwner called on client.");
		}
		else
			((CoopPlayerControllerUNET) obj).CmdSetOwner((int) reader.ReadPackedUInt32());
	}

	/// <summary>
	/// There are three paths: no active client logs an error and sends nothing; on the host the
	/// command runs in place with no serialization; on a pure client the call is written out and
	/// sent to the server.
	/// </summary>
	public void CallCmdSetOwner(int uuid)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdSetOwner called on server.");
		}
		else if (isServer)
		{
			CmdSetOwner(uuid);
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetOwner);
			// The netId tells the receiving side which object's handler to run.
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)uuid);
			SendCommandInternal(networkWriter, 0, "CmdSetOwner");
		}
	}

	/// <summary>
	/// On a host both sides are active, so the RPC also reaches the host's own client copy.
	/// </summary>
	protected static void InvokeRpcRpcSetOwner(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetOwner called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcSetOwner((int) reader.ReadPackedUInt32());
	}

	public void CallRpcSetOwner(int uuid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSetOwner called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetOwner);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)uuid);
			SendRPCInternal(networkWriter, 0, "RpcSetOwner");
		}
	}

	protected static void InvokeCmdCmdSetCoordinates(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdSetCoordinates called on client.");
		}
		else
			((CoopPlayerControllerUNET) obj).CmdSetCoordinates(reader.ReadString(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
	}

	public void CallCmdSetCoordinates(string iuid, int x, int y)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdSetCoordinates called on server.");
		}
		else if (isServer)
		{
			CmdSetCoordinates(iuid, x, y);
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetCoordinates);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(iuid);
			// A negative value survives the packing: -1 becomes 4294967295 as uint and is read
			// back as -1 by the int cast, though it takes more bytes on the wire.
			networkWriter.WritePackedUInt32((uint)x);
			networkWriter.WritePackedUInt32((uint)y);
			SendCommandInternal(networkWriter, 0, "CmdSetCoordinates");
		}
	}

	protected static void InvokeCmdCmdReadyToAttack(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdReadyToAttack called on client.");
		}
		else
			((CoopPlayerControllerUNET) obj).CmdReadyToAttack((int) reader.ReadPackedUInt32());
	}

	public void CallCmdReadyToAttack(int uuid)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdReadyToAttack called on server.");
		}
		else if (isServer)
		{
			CmdReadyToAttack(uuid);
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdReadyToAttack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)uuid);
			SendCommandInternal(networkWriter, 0, "CmdReadyToAttack");
		}
	}

	protected static void InvokeRpcRpcSetCoordinates(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetCoordinates called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcSetCoordinates(reader.ReadString(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
	}

	/// <summary>
	/// Every RPC sender refuses to run without an active server, so clients can reach these RPCs
	/// only through a Command.
	/// </summary>
	public void CallRpcSetCoordinates(string iuid, int x, int y)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSetCoordinates called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetCoordinates);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(iuid);
			networkWriter.WritePackedUInt32((uint)x);
			networkWriter.WritePackedUInt32((uint)y);
			SendRPCInternal(networkWriter, 0, "RpcSetCoordinates");
		}
	}

	protected static void InvokeRpcRpcReadyToAttack(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcReadyToAttack called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcReadyToAttack((int) reader.ReadPackedUInt32());
	}

	public void CallRpcReadyToAttack(int uuid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcReadyToAttack called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcReadyToAttack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)uuid);
			SendRPCInternal(networkWriter, 0, "RpcReadyToAttack");
		}
	}

	protected static void InvokeRpcRpcSyncRandomSeed(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncRandomSeed called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcSyncRandomSeed(reader.ReadInt32());
	}

	public void CallRpcSyncRandomSeed(int seed)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSyncRandomSeed called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSyncRandomSeed);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			// The seed is written as a full four-byte int and read back with ReadInt32, not packed
			// like the other ints.
			networkWriter.Write(seed);
			SendRPCInternal(networkWriter, 0, "RpcSyncRandomSeed");
		}
	}

	protected static void InvokeRpcRpcReviveCharacters(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcReviveCharacters called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcReviveCharacters();
	}

	public void CallRpcReviveCharacters()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcReviveCharacters called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			// Only the header and netId are sent, since the revive carries no arguments.
			networkWriter.WritePackedUInt32((uint)kRpcRpcReviveCharacters);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			SendRPCInternal(networkWriter, 0, "RpcReviveCharacters");
		}
	}

	protected static void InvokeCmdCmdSelectAbility(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdSelectAbility called on client.");
		}
		else
			((CoopPlayerControllerUNET) obj).CmdSelectAbility(reader.ReadString());
	}

	public void CallCmdSelectAbility(string iuid)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdSelectAbility called on server.");
		}
		else if (isServer)
		{
			CmdSelectAbility(iuid);
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSelectAbility);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(iuid);
			SendCommandInternal(networkWriter, 0, "CmdSelectAbility");
		}
	}

	protected static void InvokeRpcRpcSelectAbility(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSelectAbility called on server.");
		}
		else
			((CoopPlayerControllerUNET) obj).RpcSelectAbility(reader.ReadString());
	}

	public void CallRpcSelectAbility(string iuid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSelectAbility called on client.");
		}
		else
		{
			var networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSelectAbility);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(iuid);
			SendRPCInternal(networkWriter, 0, "RpcSelectAbility");
		}
	}

	/// <summary>
	/// Runs once, before the class is first used, so every id is bound to its Invoke method before
	/// any message arrives; a Call method and the dispatcher use the same static field, so their
	/// ids always match.
	/// </summary>
	static CoopPlayerControllerUNET()
	{
		kCmdCmdSetOwner = -1280473116;
		NetworkBehaviour.RegisterCommandDelegate(typeof(CoopPlayerControllerUNET), kCmdCmdSetOwner, InvokeCmdCmdSetOwner);
		kRpcRpcSetOwner = 902716483;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcSetOwner, InvokeRpcRpcSetOwner);
		kCmdCmdSetCoordinates = 1650837563;
		NetworkBehaviour.RegisterCommandDelegate(typeof(CoopPlayerControllerUNET), kCmdCmdSetCoordinates, InvokeCmdCmdSetCoordinates);
		kCmdCmdReadyToAttack = -518374210;
		NetworkBehaviour.RegisterCommandDelegate(typeof(CoopPlayerControllerUNET), kCmdCmdReadyToAttack, InvokeCmdCmdReadyToAttack);
		kRpcRpcSetCoordinates = -893624055;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcSetCoordinates, InvokeRpcRpcSetCoordinates);
		kRpcRpcReadyToAttack = 1103948272;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcReadyToAttack, InvokeRpcRpcReadyToAttack);
		kRpcRpcSyncRandomSeed = 371529886;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcSyncRandomSeed, InvokeRpcRpcSyncRandomSeed);
		kRpcRpcReviveCharacters = -1736204517;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcReviveCharacters, InvokeRpcRpcReviveCharacters);
		kCmdCmdSelectAbility = -1720973932;
		NetworkBehaviour.RegisterCommandDelegate(typeof(CoopPlayerControllerUNET), kCmdCmdSelectAbility, InvokeCmdCmdSelectAbility);
		kRpcRpcSelectAbility = -55805239;
		NetworkBehaviour.RegisterRpcDelegate(typeof(CoopPlayerControllerUNET), kRpcRpcSelectAbility, InvokeRpcRpcSelectAbility);
		NetworkCRC.RegisterBehaviour("CoopPlayerControllerUNET", 0);
	}

	/// <summary>
	/// Each id is set once in the static constructor and read by the matching Call method when it
	/// writes a message.
	/// </summary>
	private static int kCmdCmdSetOwner;
	private static int kRpcRpcSetOwner;
	private static int kCmdCmdSetCoordinates;
	private static int kCmdCmdReadyToAttack;
	private static int kRpcRpcSetCoordinates;
	private static int kRpcRpcReadyToAttack;
	private static int kRpcRpcSyncRandomSeed;
	private static int kRpcRpcReviveCharacters;
	private static int kCmdCmdSelectAbility;
	private static int kRpcRpcSelectAbility;

	#endregion
}
