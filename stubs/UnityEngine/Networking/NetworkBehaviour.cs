// Stand-in for UnityEngine.Networking.NetworkBehaviour, NetworkIdentity, NetworkServer and
// NetworkClient (declarations and the command/RPC tables; host mode is another part's).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[DisallowMultipleComponent]
	public sealed class NetworkIdentity : MonoBehaviour
	{
		static uint s_NextNetId;

		internal NetworkInstanceId m_NetId;

		public NetworkInstanceId netId
		{
			get
			{
				if (m_NetId.IsEmpty()) m_NetId = new NetworkInstanceId(++s_NextNetId);
				return m_NetId;
			}
		}

		public bool isServer { get { return NetworkServer.active; } }
		public bool isClient { get { return NetworkClient.active; } }
		public bool isLocalPlayer { get; internal set; }
		public bool hasAuthority { get; internal set; }
		public bool localPlayerAuthority { get; set; }
		public bool serverOnly { get; set; }
		public NetworkConnection connectionToServer { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }
		public short playerControllerId { get; internal set; } = -1;
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		protected delegate void EventDelegate(List<Delegate> targets, NetworkReader reader);

		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> s_Commands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> s_Rpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

		uint m_SyncVarDirtyBits;

		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>() ?? gameObject.AddComponent<NetworkIdentity>(); } }

		public bool localPlayerAuthority { get { return Identity.localPlayerAuthority; } }
		public bool isServer { get { return Identity.isServer; } }
		public bool isClient { get { return Identity.isClient; } }
		public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }
		public bool hasAuthority { get { return Identity.hasAuthority; } }
		public NetworkInstanceId netId { get { return Identity.netId; } }
		public NetworkConnection connectionToServer { get { return Identity.connectionToServer; } }
		public NetworkConnection connectionToClient { get { return Identity.connectionToClient; } }
		public short playerControllerId { get { return Identity.playerControllerId; } }
		protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }
		protected bool syncVarHookGuard { get; set; }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { s_Commands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { s_Rpcs[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

		internal static bool TryGetCommand(int hash, out CmdDelegate func)
		{
			KeyValuePair<Type, CmdDelegate> kv;
			bool found = s_Commands.TryGetValue(hash, out kv);
			func = kv.Value;
			return found;
		}

		internal static bool TryGetRpc(int hash, out CmdDelegate func)
		{
			KeyValuePair<Type, CmdDelegate> kv;
			bool found = s_Rpcs.TryGetValue(hash, out kv);
			func = kv.Value;
			return found;
		}

		// The host-mode transport; another part of the stand-in sets it.
		internal static Action<NetworkBehaviour, NetworkWriter, int, string> s_SendCommand;
		internal static Action<NetworkBehaviour, NetworkWriter, int, string> s_SendRpc;

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (s_SendCommand != null) s_SendCommand(this, writer, channelId, cmdName);
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (s_SendRpc != null) s_SendRpc(this, writer, channelId, rpcName);
		}

		protected void SendTargetRPCInternal(NetworkConnection conn, NetworkWriter writer, int channelId, string rpcName) { SendRPCInternal(writer, channelId, rpcName); }

		public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }
		public void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
		public virtual void PreStartClient() { }
		public virtual void OnNetworkDestroy() { }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnStopAuthority() { }
		public virtual int GetNetworkChannel() { return Channels.DefaultReliable; }
		public virtual float GetNetworkSendInterval() { return 0.1f; }
	}

	public static class NetworkServer
	{
		public static bool active { get; internal set; }
		public static bool localClientActive { get; internal set; }
		public static List<NetworkConnection> connections { get; } = new List<NetworkConnection>();

		public static void Spawn(GameObject obj) { }
		public static void Destroy(GameObject obj) { Object.Destroy(obj); }
		public static void Shutdown() { active = false; }
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }

		public NetworkConnection connection { get; internal set; }
		public bool isConnected { get; internal set; }
	}
}
