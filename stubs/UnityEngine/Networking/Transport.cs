// Stand-in for UNET's transport layer between processes: TCP on the address that the
// NetworkManager gives (networkAddress, resolved on this machine) and its networkPort. A message is
// the bytes of a NetworkWriter (short size, short message type, then its fields), sent with an int
// length before it. Sockets are read on their own threads; what they bring (a connection made,
// accepted or lost, a message) waits in one queue that the frame loop empties on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	internal sealed class Link
	{
		internal enum Kind { Connected, Accepted, Failed, Message, Closed }

		internal struct Event
		{
			public Kind kind;
			public Link link;
			public byte[] bytes;
		}

		internal static readonly ConcurrentQueue<Event> s_Inbox = new ConcurrentQueue<Event>();
		static readonly List<Link> s_Open = new List<Link>();
		static TcpListener s_Listener;

		readonly object m_Lock = new object();
		volatile bool m_Abandoned;
		TcpClient m_Socket;
		Stream m_Stream;
		internal NetworkConnection connection;


		// The address that a NetworkManager names, as this machine resolves it (IPv4 first).
		internal static IPAddress Resolve(string address)
		{
			IPAddress ip;
			if (IPAddress.TryParse(address, out ip)) return ip;
			IPAddress[] found = Dns.GetHostAddresses(address);
			return found.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? found.First();
		}

		// The server's listening socket; false when the port is taken.
		internal static bool Listen(string address, int port)
		{
			StopListening();
			try
			{
				TcpListener listener = new TcpListener(Resolve(address), port);
				listener.Start();
				s_Listener = listener;
			}
			catch (Exception e) when (e is SocketException || e is ArgumentException)
			{
				Debug.LogError("StartServer listen failed on " + address + ":" + port + ": " + e.Message);
				return false;
			}
			TcpListener l = s_Listener;
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient socket = l.AcceptTcpClient();
						Link link = new Link();
						link.Open(socket);
						s_Inbox.Enqueue(new Event { kind = Kind.Accepted, link = link });
						link.StartReading();
					}
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
			}) { IsBackground = true, Name = "UNET accept" }.Start();
			return true;
		}

		internal static void StopListening()
		{
			if (s_Listener != null) s_Listener.Stop();
			s_Listener = null;
		}

		// A client's connection to a server; the queue tells whether it was made. As UNET's transport
		// does (ConnectTimeout 2000 ms, MaxConnectionAttempt 10), it tries for up to 20 s of real time.
		internal static Link Connect(string address, int port)
		{
			Link link = new Link();
			new Thread(() =>
			{
				TcpClient socket = null;
				for (int attempt = 0; socket == null; attempt++)
				{
					socket = new TcpClient(AddressFamily.InterNetwork);
					try { socket.Connect(Resolve(address), port); }
					catch (Exception e) when (e is SocketException || e is ArgumentException)
					{
						socket.Dispose();
						socket = null;
						if (attempt + 1 >= 10 || link.m_Abandoned)
						{
							s_Inbox.Enqueue(new Event { kind = Kind.Failed, link = link });
							return;
						}
						Thread.Sleep(2000);
					}
				}
				link.Open(socket);
				s_Inbox.Enqueue(new Event { kind = Kind.Connected, link = link });
				link.StartReading();
			}) { IsBackground = true, Name = "UNET connect" }.Start();
			return link;
		}

		void Open(TcpClient socket)
		{
			socket.NoDelay = true;
			lock (m_Lock)
			{
				m_Socket = socket;
				m_Stream = socket.GetStream();
			}
			lock (s_Open) s_Open.Add(this);
		}

		// Reading starts once the connection's own event is queued, so that its messages come after it.
		void StartReading()
		{
			new Thread(Read) { IsBackground = true, Name = "UNET read" }.Start();
		}

		void Read()
		{
			Stream stream;
			lock (m_Lock) stream = m_Stream;
			if (stream == null) return;
			BinaryReader reader = new BinaryReader(stream);
			try
			{
				while (true)
				{
					int length = reader.ReadInt32();
					byte[] bytes = reader.ReadBytes(length);
					if (bytes.Length < length) break;
					s_Inbox.Enqueue(new Event { kind = Kind.Message, link = this, bytes = bytes });
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
			if (Close()) s_Inbox.Enqueue(new Event { kind = Kind.Closed, link = this });
		}

		internal bool Send(byte[] message)
		{
			lock (m_Lock)
			{
				if (m_Stream == null) return false;
				try
				{
					m_Stream.Write(BitConverter.GetBytes(message.Length), 0, 4);
					m_Stream.Write(message, 0, message.Length);
					return true;
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
				{
					return false;
				}
			}
		}

		// Closes the socket; true the first time.
		internal bool Close()
		{
			m_Abandoned = true;
			lock (m_Lock)
			{
				if (m_Socket == null) return false;
				m_Socket.Close();
				m_Socket = null;
				m_Stream = null;
			}
			lock (s_Open) s_Open.Remove(this);
			return true;
		}

		internal static void CloseAll()
		{
			StopListening();
			Link[] open;
			lock (s_Open) open = s_Open.ToArray();
			foreach (Link link in open) link.Close();
			Event e;
			while (s_Inbox.TryDequeue(out e)) { }
		}
	}
}
