// Stand-in for UnityEngine.Networking.NetworkBehaviour and NetworkIdentity: the command/RPC tables
// that the weaver's code registers into, and an object's network identity once spawned (see
// HostMode.cs for how commands and RPCs travel).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[DisallowMultipleComponent]
	public sealed class NetworkIdentity : MonoBehaviour
	{
		static uint s_NextNetId;

		[NonSerialized] internal NetworkInstanceId m_NetId;
		[NonSerialized] internal bool m_IsServer;
		[NonSerialized] internal bool m_IsClient;
		[SerializeField] internal NetworkHash128 m_AssetId;

		public NetworkInstanceId netId { get { return m_NetId; } }
		public NetworkHash128 assetId { get { return m_AssetId; } }
		public bool isServer { get { return m_IsServer && NetworkServer.active; } }
		public bool isClient { get { return m_IsClient && NetworkClient.active; } }
		[field: NonSerialized] public bool isLocalPlayer { get; internal set; }
		[field: NonSerialized] public bool hasAuthority { get; internal set; }
		public bool localPlayerAuthority { get; set; }
		public bool serverOnly { get; set; }
		[field: NonSerialized] public NetworkConnection connectionToServer { get; internal set; }
		[field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
		[field: NonSerialized] public short playerControllerId { get; internal set; } = -1;

		internal static NetworkInstanceId NextId() { return new NetworkInstanceId(++s_NextNetId); }

		internal NetworkBehaviour[] Behaviours { get { return GetComponents<NetworkBehaviour>(); } }

		internal void ForEach(Action<NetworkBehaviour> call)
		{
			foreach (NetworkBehaviour b in Behaviours)
			{
				try { call(b); }
				catch (Exception e) { Debug.LogException(e, b); }
			}
		}

		void OnDestroy() { HostMode.Destroyed(this); }
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		protected delegate void EventDelegate(List<Delegate> targets, NetworkReader reader);

		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> s_Commands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> s_Rpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

		[NonSerialized] uint m_SyncVarDirtyBits;

		/// <summary>
		/// A behaviour whose object lacks a NetworkIdentity gets one added here on first use; UNET
		/// logs an error that there is no NetworkIdentity on the object and adds none.
		/// </summary>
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
		[field: NonSerialized] protected bool syncVarHookGuard { get; set; }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { s_Commands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { s_Rpcs[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

		internal static bool TryGetCommand(int hash, out CmdDelegate func)
		{
			Type t;
			return TryGetCommand(hash, out t, out func);
		}

		internal static bool TryGetCommand(int hash, out Type invokeClass, out CmdDelegate func)
		{
			KeyValuePair<Type, CmdDelegate> kv;
			bool found = s_Commands.TryGetValue(hash, out kv);
			invokeClass = kv.Key;
			func = kv.Value;
			return found;
		}

		internal static bool TryGetRpc(int hash, out CmdDelegate func)
		{
			Type t;
			return TryGetRpc(hash, out t, out func);
		}

		internal static bool TryGetRpc(int hash, out Type invokeClass, out CmdDelegate func)
		{
			KeyValuePair<Type, CmdDelegate> kv;
			bool found = s_Rpcs.TryGetValue(hash, out kv);
			invokeClass = kv.Key;
			func = kv.Value;
			return found;
		}

		// The host-mode transport (HostMode.cs).
		internal static Action<NetworkBehaviour, NetworkWriter, int, string> s_SendCommand = HostMode.SendCommand;
		internal static Action<NetworkBehaviour, NetworkWriter, int, string> s_SendRpc = HostMode.SendRpc;

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (s_SendCommand != null) s_SendCommand(this, writer, channelId, cmdName);
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (s_SendRpc != null) s_SendRpc(this, writer, channelId, rpcName);
		}

		protected void SendTargetRPCInternal(NetworkConnection conn, NetworkWriter writer, int channelId, string rpcName)
		{
			if (!NetworkServer.active)
			{
				Debug.LogWarning("TargetRpc call on un-spawned object");
				return;
			}
			HostMode.SendTargetRpc(this, conn, writer, rpcName);
		}

		public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }
		public void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

		/// <summary>
		/// The base methods here read and write nothing; UNET's base OnSerialize writes a zero
		/// dirty mask and OnDeserialize reads one when initialState is false.
		/// </summary>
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
}
