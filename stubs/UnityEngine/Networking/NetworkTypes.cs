// Stand-in for UnityEngine.Networking's small types: ids, messages, attributes, the CRC table.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		readonly uint m_Value;

		public NetworkInstanceId(uint value) { m_Value = value; }

		public uint Value { get { return m_Value; } }
		public bool IsEmpty() { return m_Value == 0; }
		public static NetworkInstanceId Invalid { get { return new NetworkInstanceId(uint.MaxValue); } }

		public bool Equals(NetworkInstanceId other) { return m_Value == other.m_Value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
		public override int GetHashCode() { return (int)m_Value; }
		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}

	[Serializable]
	public struct NetworkHash128
	{
		/// <summary>
		/// This stub keeps the parsed text as it is, so any non-empty string is valid. UNET's
		/// NetworkHash128 holds 16 bytes parsed from hex.
		/// </summary>
		string m_Value;

		public static NetworkHash128 Parse(string text) { return new NetworkHash128 { m_Value = text }; }
		public bool IsValid() { return !string.IsNullOrEmpty(m_Value); }
		public override string ToString() { return m_Value ?? ""; }
	}

	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }
		public virtual void Serialize(NetworkWriter writer) { }
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { return reader.ReadMessage<TMsg>(); }
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class NetworkConnection
	{
		public int connectionId;
		public int hostId;
		public string address = "localhost";
		/// <summary>
		/// A connection starts ready in this stub. In UNET it is not ready until the server marks
		/// it so.
		/// </summary>
		public bool isReady = true;
		public bool isConnected = true;
		public readonly List<PlayerController> playerControllers = new List<PlayerController>();
		// The socket to the other process, for a remote client's connection (Transport.cs).
		internal Link link;
	}

	public class PlayerController
	{
		public short playerControllerId;
		public NetworkIdentity unetView;
		public GameObject gameObject;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class TargetRpcAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class NetworkSettingsAttribute : Attribute
	{
		public int channel;
		public float sendInterval = 0.1f;
	}

	public static class NetworkCRC
	{
		static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

		public static bool scriptCRCCheck { get; set; }

		public static void RegisterBehaviour(string name, int channel) { s_Scripts[name] = channel; }

		internal static IDictionary<string, int> scripts { get { return s_Scripts; } }
	}

	public static class Channels
	{
		public const int DefaultReliable = 0;
		public const int DefaultUnreliable = 1;
	}
}
