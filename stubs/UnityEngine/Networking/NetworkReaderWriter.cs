// Stand-in for UnityEngine.Networking.NetworkReader/NetworkWriter: a real little-endian byte
// stream with UNET's packed integers and length-prefixed UTF-8 strings.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream m_Stream = new MemoryStream();
		readonly BinaryWriter m_Writer;

		public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream); }

		/// <summary>
		/// The buffer argument is ignored in this stub, which writes to its own growing stream.
		/// UNET's writer writes into the given array.
		/// </summary>
		public NetworkWriter(byte[] buffer) : this() { }

		public short Position { get { return (short)m_Stream.Position; } }

		public byte[] ToArray() { return m_Stream.ToArray(); }

		/// <summary>
		/// This gives a copy of the written bytes only. UNET's AsArray returns the writer's
		/// internal buffer, which can be longer than the data.
		/// </summary>
		public byte[] AsArray() { return ToArray(); }

		public void SeekZero() { m_Stream.Position = 0; }

		public void StartMessage(short msgType)
		{
			SeekZero();
			Write((short)0);
			Write(msgType);
		}

		public void FinishMessage()
		{
			long end = m_Stream.Position;
			m_Stream.Position = 0;
			m_Writer.Write((ushort)(end - 4));
			m_Stream.Position = end;
		}

		public void WritePackedUInt32(uint value)
		{
			if (value <= 240) { Write((byte)value); return; }
			if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); return; }
			if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); return; }
			if (value <= 16777215) { Write((byte)250); Write((byte)(value & 0xFF)); Write((byte)((value >> 8) & 0xFF)); Write((byte)((value >> 16) & 0xFF)); return; }
			Write((byte)251); Write((byte)(value & 0xFF)); Write((byte)((value >> 8) & 0xFF)); Write((byte)((value >> 16) & 0xFF)); Write((byte)((value >> 24) & 0xFF));
		}

		/// <summary>
		/// This stub uses only marker 252 with four bytes or marker 255 with eight, so a value of 5
		/// takes five bytes. UNET packs small 64-bit values by the same ranges as its 32-bit form.
		/// </summary>
		public void WritePackedUInt64(ulong value)
		{
			if (value <= uint.MaxValue) { Write((byte)252); m_Writer.Write((uint)value); return; }
			Write((byte)255); m_Writer.Write(value);
		}

		public void Write(byte value) { m_Writer.Write(value); }
		public void Write(sbyte value) { m_Writer.Write(value); }
		public void Write(char value) { m_Writer.Write((ushort)value); }
		public void Write(bool value) { m_Writer.Write(value); }
		public void Write(short value) { m_Writer.Write(value); }
		public void Write(ushort value) { m_Writer.Write(value); }
		public void Write(int value) { m_Writer.Write(value); }
		public void Write(uint value) { m_Writer.Write(value); }
		public void Write(long value) { m_Writer.Write(value); }
		public void Write(ulong value) { m_Writer.Write(value); }
		public void Write(float value) { m_Writer.Write(value); }
		public void Write(double value) { m_Writer.Write(value); }
		public void Write(byte[] buffer, int count) { m_Writer.Write(buffer, 0, count); }
		public void Write(byte[] buffer, int offset, int count) { m_Writer.Write(buffer, offset, count); }

		public void Write(string value)
		{
			if (value == null) { m_Writer.Write((ushort)0); return; }
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			if (bytes.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
			m_Writer.Write((ushort)bytes.Length);
			m_Writer.Write(bytes);
		}

		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			if (buffer == null || count == 0) { Write((ushort)0); return; }
			Write((ushort)count);
			m_Writer.Write(buffer, 0, count);
		}

		public void WriteBytesFull(byte[] buffer) { WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length); }

		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
		/// <summary>
		/// The hash is written as a length-prefixed string here. UNET writes it as 16 raw bytes.
		/// </summary>
		public void Write(NetworkHash128 value) { Write(value.ToString()); }

		public void Write(GameObject value)
		{
			NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
			WritePackedUInt32(id == null ? 0u : id.netId.Value);
		}

		public void Write(MessageBase msg) { msg.Serialize(this); }
	}

	public class NetworkReader
	{
		readonly MemoryStream m_Stream;
		readonly BinaryReader m_Reader;

		public NetworkReader() : this(new byte[0]) { }

		public NetworkReader(byte[] buffer)
		{
			m_Stream = new MemoryStream(buffer ?? new byte[0], false);
			m_Reader = new BinaryReader(m_Stream);
		}

		public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

		public uint Position { get { return (uint)m_Stream.Position; } }
		public int Length { get { return (int)m_Stream.Length; } }

		public void SeekZero() { m_Stream.Position = 0; }

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241) return a0;
			byte a1 = ReadByte();
			if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
			byte a2 = ReadByte();
			if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
			byte a3 = ReadByte();
			if (a0 == 250) return (uint)(a1 + (a2 << 8) + (a3 << 16));
			byte a4 = ReadByte();
			if (a0 >= 251) return (uint)(a1 + (a2 << 8) + (a3 << 16) + (a4 << 24));
			throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
		}

		/// <summary>
		/// Only markers 252 and 255 are decoded here. UNET's reader also accepts the shorter packed
		/// forms.
		/// </summary>
		public ulong ReadPackedUInt64()
		{
			byte a0 = ReadByte();
			if (a0 == 252) return m_Reader.ReadUInt32();
			if (a0 == 255) return m_Reader.ReadUInt64();
			throw new IndexOutOfRangeException("ReadPackedUInt64() failure: " + a0);
		}

		public byte ReadByte() { return m_Reader.ReadByte(); }
		public sbyte ReadSByte() { return m_Reader.ReadSByte(); }
		public char ReadChar() { return (char)m_Reader.ReadUInt16(); }
		public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
		public short ReadInt16() { return m_Reader.ReadInt16(); }
		public ushort ReadUInt16() { return m_Reader.ReadUInt16(); }
		public int ReadInt32() { return m_Reader.ReadInt32(); }
		public uint ReadUInt32() { return m_Reader.ReadUInt32(); }
		public long ReadInt64() { return m_Reader.ReadInt64(); }
		public ulong ReadUInt64() { return m_Reader.ReadUInt64(); }
		public float ReadSingle() { return m_Reader.ReadSingle(); }
		public double ReadDouble() { return m_Reader.ReadDouble(); }
		public byte[] ReadBytes(int count) { return m_Reader.ReadBytes(count); }

		public string ReadString()
		{
			ushort len = m_Reader.ReadUInt16();
			if (len == 0) return "";
			return Encoding.UTF8.GetString(m_Reader.ReadBytes(len));
		}

		public byte[] ReadBytesAndSize()
		{
			ushort len = m_Reader.ReadUInt16();
			return len == 0 ? new byte[0] : m_Reader.ReadBytes(len);
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
		public NetworkHash128 ReadNetworkHash128() { return NetworkHash128.Parse(ReadString()); }

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}
}
