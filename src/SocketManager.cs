/*
 * Chat socket client: one TCP connection to networkSettings.socketIP:socketPort shared by every
 * joined room. Both directions carry one JSON object per line, UTF-8, ended by '\n'.
 *
 * Client to server:
 *   {"action":"join","room":"<room>","main":true|false}   main: the server first replays the
 *                                                          room's saved messages (clan rooms)
 *   {"action":"leave","room":"<room>"}
 *   {"action":"say","room":"<room>","message":"<ChatMessageVO as a JSON string>"}
 *                                   the message is CHAT_MESSAGE_FORMAT filled in by ChatManager;
 *                                   its "save" ("1"/"0") says whether the server keeps it for replay
 *   {"action":"keepalive"}          sent every 15 s; the server answers nothing
 *
 * Server to client (every member of the room, the sender included):
 *   {"context":"user","room":"<room>","sentAt":<unix seconds>,"message":{...}}
 *   where message is the said ChatMessageVO with a unique "Id" (string) added by the server.
 *   Any other context (e.g. {"context":"system",...}) is ignored by ChatManager.
 *
 * Replies arrive on a worker thread; the handlers given here are called there.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LitJson;

public class SocketManager
{
	public delegate void ResponseCallbackHandler(string response);
	public delegate void SocketErrorHandler(Exception exception);

	private class ChatRoom
	{
		public bool mainLobby;
		public ResponseCallbackHandler responseCallback;
		public SocketErrorHandler errorCallback;
	}

	private readonly object thisLock = new object();
	private Dictionary<string, ChatRoom> rooms = new Dictionary<string, ChatRoom>();
	private List<string> pendingLines = new List<string>();
	private Socket socket;
	private bool isConnecting;
	private ResponseCallbackHandler connectCallback;
	private Decoder decoder = Encoding.UTF8.GetDecoder();

	private string host;
	private int port;

	public SocketManager()
	{
		host = AppConfig.Instance.NetworkSettings.socketIP;
		port = AppConfig.Instance.NetworkSettings.socketPort;
	}

	public bool IsConnected
	{
		get
		{
			lock (thisLock)
			{
				return socket != null && socket.Connected && !isConnecting;
			}
		}
	}

	#region Rooms

	public void JoinChatRoom(string room, bool mainLobby, ResponseCallbackHandler responseCallback, SocketErrorHandler errorCallback)
	{
		lock (thisLock)
		{
			rooms[room] = new ChatRoom { mainLobby = mainLobby, responseCallback = responseCallback, errorCallback = errorCallback };
		}
		Send(JoinLine(room, mainLobby));
	}

	public void LeaveChatRoom(string room)
	{
		lock (thisLock)
		{
			rooms.Remove(room);
		}
		Send(Envelope("leave", room, null));
	}

	public void SayToRoom(string room, string message)
	{
		Send(Envelope("say", room, message));
	}

	public void KeepAlive()
	{
		Send(Envelope("keepalive", null, null));
	}

	private string JoinLine(string room, bool mainLobby)
	{
		JsonData json = new JsonData();
		json["action"] = "join";
		json["room"] = room;
		json["main"] = mainLobby;
		return json.ToJson();
	}

	private string Envelope(string action, string room, string message)
	{
		JsonData json = new JsonData();
		json["action"] = action;
		if (room != null)
			json["room"] = room;
		if (message != null)
			json["message"] = message;
		return json.ToJson();
	}

	#endregion

	#region Connection

	/// <summary>
	/// Drops the current connection, if any, and connects again; every joined room is joined again
	/// before anything else is sent. The callback gets "connected" once the rooms are rejoined.
	/// </summary>
	public void Connect(ResponseCallbackHandler callback)
	{
		lock (thisLock)
		{
			connectCallback = callback;
			CloseSocket();
			pendingLines.Clear();
			foreach (KeyValuePair<string, ChatRoom> room in rooms)
			{
				pendingLines.Add(JoinLine(room.Key, room.Value.mainLobby));
			}
			StartConnecting();
		}
	}

	public void Disconnect()
	{
		lock (thisLock)
		{
			CloseSocket();
			rooms.Clear();
			pendingLines.Clear();
			connectCallback = null;
		}
	}

	private void CloseSocket()
	{
		if (socket != null)
		{
			try
			{
				if (socket.Connected)
					socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception) { }
			socket.Close();
			socket = null;
		}
		isConnecting = false;
		decoder.Reset();
	}

	private void StartConnecting()
	{
		isConnecting = true;
		Socket newSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		socket = newSocket;
		try
		{
			newSocket.BeginConnect(ResolveHost(host), port, ConnectCallback, newSocket);
		}
		catch (Exception e)
		{
			socket = null;
			isConnecting = false;
			RaiseError(e);
		}
	}

	private IPAddress ResolveHost(string hostName)
	{
		IPAddress address;
		if (IPAddress.TryParse(hostName, out address))
			return address;
		foreach (IPAddress candidate in Dns.GetHostAddresses(hostName))
		{
			if (candidate.AddressFamily == AddressFamily.InterNetwork)
				return candidate;
		}
		throw new SocketException((int)SocketError.HostNotFound);
	}

	private void ConnectCallback(IAsyncResult ar)
	{
		Socket connectedSocket = (Socket)ar.AsyncState;
		ResponseCallbackHandler callback = null;
		try
		{
			connectedSocket.EndConnect(ar);
			lock (thisLock)
			{
				if (socket != connectedSocket)
				{
					connectedSocket.Close();
					return;
				}
				isConnecting = false;
				ConsoleLog.Log("SocketManager >> connected to " + host + ":" + port);

				foreach (string line in pendingLines)
				{
					SendLine(connectedSocket, line);
				}
				pendingLines.Clear();

				StateObject state = new StateObject();
				state.socket = connectedSocket;
				connectedSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReceiveCallback, state);

				callback = connectCallback;
				connectCallback = null;
			}
		}
		catch (Exception e)
		{
			OnSocketFailed(connectedSocket, e);
			return;
		}
		if (callback != null)
			callback("connected");
	}

	private void ReceiveCallback(IAsyncResult ar)
	{
		StateObject state = (StateObject)ar.AsyncState;
		string lines = null;
		try
		{
			int read = state.socket.EndReceive(ar);
			if (read == 0)
			{
				OnSocketFailed(state.socket, new SocketException((int)SocketError.ConnectionReset));
				return;
			}

			lock (thisLock)
			{
				if (socket != state.socket)
					return;
				char[] chars = new char[decoder.GetCharCount(state.buffer, 0, read)];
				decoder.GetChars(state.buffer, 0, read, chars, 0);
				state.sb.Append(chars);
			}

			// Only whole lines are handed on; the rest waits in the builder for the next read.
			string text = state.sb.ToString();
			int lastLineEnd = text.LastIndexOf('\n');
			if (lastLineEnd >= 0)
			{
				lines = text.Substring(0, lastLineEnd + 1);
				state.sb.Remove(0, lastLineEnd + 1);
			}

			state.ResetBuffer();
			state.socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReceiveCallback, state);
		}
		catch (ObjectDisposedException)
		{
			return;
		}
		catch (Exception e)
		{
			OnSocketFailed(state.socket, e);
		}

		if (lines != null)
			RaiseResponse(lines);
	}

	private void Send(string line)
	{
		Socket target;
		lock (thisLock)
		{
			if (socket == null || isConnecting)
			{
				pendingLines.Add(line);
				if (socket == null)
					StartConnecting();
				return;
			}
			target = socket;
		}
		try
		{
			SendLine(target, line);
		}
		catch (Exception e)
		{
			OnSocketFailed(target, e);
		}
	}

	private void SendLine(Socket target, string line)
	{
		byte[] data = Encoding.UTF8.GetBytes(line + "\n");
		int sent = 0;
		while (sent < data.Length)
		{
			sent += target.Send(data, sent, data.Length - sent, SocketFlags.None);
		}
	}

	/// <summary>
	/// A lost connection is closed and reported; the rooms stay registered, so the next send or
	/// Connect opens a new connection and joins them again.
	/// </summary>
	private void OnSocketFailed(Socket failedSocket, Exception e)
	{
		lock (thisLock)
		{
			if (socket != failedSocket)
				return;
			CloseSocket();
			pendingLines.Clear();
			foreach (KeyValuePair<string, ChatRoom> room in rooms)
			{
				pendingLines.Add(JoinLine(room.Key, room.Value.mainLobby));
			}
		}
		ConsoleLog.LogWarning("SocketManager >> connection failed: " + e.Message);
		RaiseError(e);
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Every room of the connection gets the same lines, so a handler shared by several rooms is
	/// called once.
	/// </summary>
	private void RaiseResponse(string lines)
	{
		foreach (ResponseCallbackHandler handler in DistinctHandlers(room => room.responseCallback))
		{
			handler(lines);
		}
	}

	private void RaiseError(Exception e)
	{
		foreach (SocketErrorHandler handler in DistinctHandlers(room => room.errorCallback))
		{
			handler(e);
		}
	}

	private List<T> DistinctHandlers<T>(Func<ChatRoom, T> select) where T : class
	{
		List<T> handlers = new List<T>();
		lock (thisLock)
		{
			foreach (ChatRoom room in rooms.Values)
			{
				T handler = select(room);
				if (handler != null && !handlers.Contains(handler))
					handlers.Add(handler);
			}
		}
		return handlers;
	}

	#endregion
}
