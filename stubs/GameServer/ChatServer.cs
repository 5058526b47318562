// Stand-in for the game's chat server (what SocketManager speaks): a TCP socket carrying one JSON
// object a line. join/leave/say/keepalive from the client; every say goes to each member of the
// room as {"context":"user","room","sentAt","message"}; a room's saved messages are replayed to a
// main-lobby join. The API posts the clan messages that its requests cause (Post).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub
{
	public class ChatServer
	{
		class Client
		{
			public TcpClient tcp;
			public StreamWriter writer;
			public HashSet<string> rooms = new HashSet<string>();
		}

		readonly TcpListener listener;
		readonly List<Client> clients = new List<Client>();
		readonly Dictionary<string, List<JsonObject>> saved = new Dictionary<string, List<JsonObject>>();
		int nextId = 1;
		public int Port { get; private set; }

		public ChatServer(IPAddress address, int port)
		{
			listener = new TcpListener(address, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true, Name = "chat" }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock (clients) foreach (Client c in clients.ToArray()) c.tcp.Close();
		}

		// Withdraws saved messages of a room sent at a time (a join request answered, a lobby closed).
		public void RemoveSaved(string room, string sentAt)
		{
			lock (clients)
				if (room != null && saved.ContainsKey(room)) saved[room].RemoveAll(m => State.Str(m, "sentAt") == sentAt);
		}

		void AcceptLoop()
		{
			while (true)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Client client = new Client { tcp = tcp, writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
				lock (clients) clients.Add(client);
				new Thread(() => Serve(client)) { IsBackground = true, Name = "chat client" }.Start();
			}
		}

		void Serve(Client client)
		{
			try
			{
				StreamReader reader = new StreamReader(client.tcp.GetStream(), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Trim().Length == 0) continue;
					JsonNode command;
					try { command = JsonNode.Parse(line); }
					catch (System.Text.Json.JsonException) { continue; }
					lock (clients) Handle(client, command);
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			lock (clients) clients.Remove(client);
			client.tcp.Close();
		}

		void Handle(Client client, JsonNode command)
		{
			string room = State.Str(command, "room");
			switch (State.Str(command, "action"))
			{
			case "join":
				if (room == null) return;
				client.rooms.Add(room);
				if (command["main"] != null && command["main"].ToString() == "true" && saved.ContainsKey(room))
					foreach (JsonObject m in saved[room]) Send(client, m);
				break;
			case "leave":
				client.rooms.Remove(room);
				break;
			case "say":
				if (room == null || !client.rooms.Contains(room)) return;
				JsonObject message;
				try
				{
					JsonNode m = command["message"];
					message = (m is JsonValue ? JsonNode.Parse(m.ToString()) : m.DeepClone()) as JsonObject;
				}
				catch (System.Text.Json.JsonException) { return; }
				if (message == null) return;
				Say(room, message, State.Now);
				break;
			}
		}

		// A message said in a room by the server on a player's behalf (a ChatMessageVO as JSON),
		// sent at the given time.
		public void Post(string room, JsonObject message, long sentAt)
		{
			lock (clients) Say(room, message, sentAt);
		}

		void Say(string room, JsonObject message, long sentAt)
		{
			message["Id"] = (nextId++).ToString();
			string type = State.Str(message, "type");
			if (type == "JOIN_MESSAGE_REMOVED" || type == "REMOVE_JOIN_COOP")
			{
				JsonArray p = message["parameters"] as JsonArray;
				if (p != null && p.Count > 0 && saved.ContainsKey(room)) saved[room].RemoveAll(s => State.Str(s, "sentAt") == p[0]?.ToString());
			}
			JsonObject envelope = new JsonObject { ["context"] = "user", ["room"] = room, ["sentAt"] = sentAt, ["message"] = message };
			if (State.Str(message, "save") == "1")
			{
				if (!saved.ContainsKey(room)) saved[room] = new List<JsonObject>();
				saved[room].Add(envelope);
				if (saved[room].Count > 50) saved[room].RemoveAt(0);
			}
			foreach (Client c in clients.Where(c => c.rooms.Contains(room)).ToArray()) Send(c, envelope);
		}

		static void Send(Client client, JsonObject message)
		{
			try { client.writer.WriteLine(message.ToJsonString(State.Json)); }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}
	}
}
