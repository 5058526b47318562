// Stand-in for the game's co-op lobby server: socket.io (Engine.IO 3 framing over WebSocketSharp)
// at /socket.io/. The connection's query names the player (uuid, name, token). Lobbies are kept
// per room ("levelId:difficulty"); the events are those LobbyService emits and listens to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServerStub
{
	public class LobbyServer
	{
		class Lobby
		{
			public string id, room, host, hostName;
			public JsonNode leader;
			public bool started;
			public Dictionary<string, JsonObject> members = new Dictionary<string, JsonObject>();
			public Dictionary<string, string> sessions = new Dictionary<string, string>(); // uuid -> session id
		}

		class Connection : WebSocketBehavior
		{
			public LobbyServer server;
			public string uuid, name;

			protected override void OnOpen()
			{
				uuid = Context.QueryString["uuid"];
				name = Context.QueryString["name"] ?? "";
				string token = Context.QueryString["token"];
				Player p;
				lock (server.state.Lock) p = server.state.ByToken(token);
				// The open packet advertises a ping interval and timeout, but this stub keeps no
				// timer. A client that stops pinging stays connected, unlike with an Engine.IO
				// server, which closes it once the timeout passes.
				Send("0" + new JsonObject { ["sid"] = ID, ["upgrades"] = new JsonArray(), ["pingInterval"] = 25000, ["pingTimeout"] = 60000 }.ToJsonString(GameServerStub.State.Json));
				if (p == null || p.uuid.ToString() != uuid)
				{
					Send("44" + new JsonObject { ["message"] = "unauthorized" }.ToJsonString(GameServerStub.State.Json));
					Context.WebSocket.Close();
					return;
				}
				Send("40");
			}

			protected override void OnMessage(MessageEventArgs e)
			{
				string data = e.Data ?? "";
				if (data.StartsWith("2")) { Send("3" + data.Substring(1)); return; }
				if (data.StartsWith("41")) { lock (server.lobbies) server.Leave(this, null); return; }
				// Only plain events (42) are read. Namespace connects (40) and binary events and
				// acks (45, 46) go unanswered, whereas socket.io would handle them.
				if (!data.StartsWith("42")) return;
				string json = data.Substring(2);
				// A namespace prefix such as /name, is dropped, and the event is handled as if it
				// came on the default namespace; replies go out without the prefix.
				if (json.StartsWith("/")) json = json.Substring(json.IndexOf(',') + 1);
				while (json.Length > 0 && char.IsDigit(json[0])) json = json.Substring(1);
				JsonArray packet;
				try { packet = JsonNode.Parse(json) as JsonArray; }
				catch (System.Text.Json.JsonException) { return; }
				if (packet == null || packet.Count == 0) return;
				lock (server.lobbies) server.Handle(this, packet[0].ToString(), packet.Count > 1 ? packet[1] : null);
			}

			protected override void OnClose(CloseEventArgs e)
			{
				lock (server.lobbies)
				{
					server.Leave(this, null);
					foreach (HashSet<string> w in server.watchers.Values) w.Remove(ID);
				}
			}

			public void Emit(string ev, JsonNode payload)
			{
				Sessions.SendTo("42" + new JsonArray(ev, payload == null ? null : payload.DeepClone()).ToJsonString(GameServerStub.State.Json), ID);
			}

			public void EmitTo(string session, string ev, JsonNode payload)
			{
				IWebSocketSession s;
				if (Sessions.TryGetSession(session, out s))
					Sessions.SendTo("42" + new JsonArray(ev, payload == null ? null : payload.DeepClone()).ToJsonString(GameServerStub.State.Json), session);
			}
		}

		readonly State state;
		readonly WebSocketServer ws;
		readonly Dictionary<string, Lobby> lobbies = new Dictionary<string, Lobby>();
		readonly Dictionary<string, HashSet<string>> watchers = new Dictionary<string, HashSet<string>>(); // room -> session ids
		int nextId = 1;
		public int Port { get; private set; }

		public LobbyServer(State state, IPAddress address, int port)
		{
			this.state = state;
			Port = GameServer.FreePort(address, port);
			ws = new WebSocketServer(address, Port);
			ws.AddWebSocketService<Connection>("/socket.io", () => new Connection { server = this });
			ws.Start();
		}

		public void Stop() { ws.Stop(); }

		static string Text(JsonNode n) { return n == null ? null : n is JsonArray a ? (a.Count > 0 ? a[0]?.ToString() : null) : n.ToString(); }

		JsonObject Json(Lobby l)
		{
			JsonObject m = new JsonObject();
			foreach (var kv in l.members) m[kv.Key] = kv.Value.DeepClone();
			return new JsonObject { ["i"] = l.id, ["r"] = l.room, ["c"] = l.members.Count, ["u"] = l.host, ["n"] = l.hostName, ["l"] = l.leader?.DeepClone(), ["m"] = m };
		}

		void ToMembers(Connection from, Lobby l, string ev, JsonNode payload, bool includeSender)
		{
			foreach (var s in l.sessions) if (includeSender || s.Key != from.uuid) from.EmitTo(s.Value, ev, payload);
		}

		void ToWatchers(Connection from, string room, string ev, JsonNode payload)
		{
			HashSet<string> w;
			if (watchers.TryGetValue(room, out w)) foreach (string s in w.ToArray()) from.EmitTo(s, ev, payload);
		}

		Lobby LobbyOf(Connection c) { return lobbies.Values.FirstOrDefault(l => l.sessions.ContainsKey(c.uuid ?? "")); }

		void Handle(Connection c, string ev, JsonNode data)
		{
			Lobby l;
			switch (ev)
			{
			case "req_lobby_count":
				JsonObject counts = new JsonObject();
				foreach (JsonNode r in (data?["r"] as JsonArray) ?? new JsonArray())
					if (r != null) counts[r.ToString()] = lobbies.Values.Count(x => x.room == r.ToString() && !x.started);
				c.Emit("resp_lobby_count", counts);
				break;
			case "req_lobby_list":
				string room = Text(data);
				if (room == null) return;
				foreach (HashSet<string> w in watchers.Values) w.Remove(c.ID);
				if (!watchers.ContainsKey(room)) watchers[room] = new HashSet<string>();
				watchers[room].Add(c.ID);
				c.Emit("resp_lobby_list", new JsonArray(lobbies.Values.Where(x => x.room == room && !x.started).Select(x => (JsonNode)Json(x)).ToArray()));
				break;
			case "create_lobby":
				Leave(c, null);
				l = new Lobby { id = "lobby" + (nextId++), room = Text(data?["r"]), host = c.uuid, hostName = c.name, leader = data?["l"]?.DeepClone() };
				if (l.room == null) return;
				l.members[c.uuid] = new JsonObject { ["n"] = c.name, ["u"] = c.uuid, ["c"] = data?["c"]?.DeepClone() ?? new JsonArray() };
				l.sessions[c.uuid] = c.ID;
				lobbies[l.id] = l;
				c.Emit("created_lobby", Json(l));
				ToWatchers(c, l.room, "created_lobby_list", Json(l));
				break;
			case "join_lobby":
				if (!lobbies.TryGetValue(Text(data?["r"]) ?? "", out l) || l.started || l.sessions.ContainsKey(c.uuid)) return;
				Leave(c, null);
				l.members[c.uuid] = new JsonObject { ["n"] = c.name, ["u"] = c.uuid, ["c"] = data?["c"]?.DeepClone() ?? new JsonArray() };
				l.sessions[c.uuid] = c.ID;
				ToMembers(c, l, "joined_lobby", Json(l), true);
				ToWatchers(c, l.room, "changed_lobby_list", Json(l));
				ToMembers(c, l, "rcv_lobby_msg", Message(c, Text(data?["m"]) ?? "", "JOIN_IMMEDIATE"), true);
				break;
			case "leave_lobby":
				Leave(c, Text(data?["m"]));
				break;
			case "send_lobby_msg":
				l = LobbyOf(c);
				if (l != null && l.id == Text(data?["r"])) ToMembers(c, l, "rcv_lobby_msg", Message(c, Text(data?["m"]) ?? "", "USER"), true);
				break;
			case "ready_lobby":
				l = LobbyOf(c);
				if (l != null && l.id == Text(data?["r"])) ToMembers(c, l, "rcv_ready", c.uuid, true);
				break;
			case "start_lobby":
				l = LobbyOf(c);
				if (l == null || l.id != Text(data?["r"]) || l.host != c.uuid || l.started) return;
				l.started = true;
				ToMembers(c, l, "rcv_start", c.uuid, true);
				ToWatchers(c, l.room, "removed_lobby_list", l.id);
				break;
			}
		}

		JsonObject Message(Connection c, string text, string type)
		{
			return new JsonObject { ["t"] = State.Now.ToString(), ["m"] = text, ["u"] = c.uuid, ["n"] = c.name, ["ty"] = type };
		}

		// A guest's leave tells the others and the room's watchers; the host's closes the lobby (a
		// started one has already reached its members as the start).
		void Leave(Connection c, string text)
		{
			Lobby l = LobbyOf(c);
			if (l == null) return;
			if (l.host == c.uuid)
			{
				lobbies.Remove(l.id);
				if (l.started) return;
				ToMembers(c, l, "destroyed_lobby", l.id, false);
				ToWatchers(c, l.room, "removed_lobby_list", l.id);
				return;
			}
			l.members.Remove(c.uuid);
			l.sessions.Remove(c.uuid);
			ToMembers(c, l, "leaved_lobby", Json(l), false);
			if (!l.started) ToWatchers(c, l.room, "changed_lobby_list", Json(l));
			ToMembers(c, l, "rcv_lobby_msg", Message(c, text ?? "", "LEAVE"), false);
		}
	}
}
