// Stand-in for the game's HTTP API: /api/<endpoint> answers computed from the request and the
// in-memory state, in the shapes the game's parsers read; errors as {"error": "..."} with the
// status codes NetworkManager handles (400, 401, 404, 422, 430-453, 500). Also serves the remote
// config (AppConfig.ConfigUrl's path), the CMS (londongetAllConfigs) and the asset server's
// images (/images/<name>: the files of the images folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Ionic.Zlib;

namespace GameServerStub
{
	public class ApiError : Exception
	{
		public int Status;
		public ApiError(int status, string message) : base(message) { Status = status; }
	}

	public partial class Api
	{
		public class Call
		{
			public Player P;
			public HttpRequest R;
			public Changes C = new Changes();
			public string S(string name) { string v; return R.Fields.TryGetValue(name, out v) ? v : null; }
			public string Need(string name)
			{
				string v = S(name);
				if (string.IsNullOrEmpty(v)) throw new ApiError(400, "Missing parameter " + name);
				return v;
			}
			public int I(string name) { int v; if (!int.TryParse(Need(name), out v)) throw new ApiError(400, "Bad parameter " + name); return v; }
			public JsonNode J(string name)
			{
				try { return JsonNode.Parse(Need(name)); }
				catch (System.Text.Json.JsonException) { throw new ApiError(400, "Bad parameter " + name); }
			}
		}

		// What a call changed: the items (amount 0 = removed), the balance, user fields.
		public class Changes
		{
			public List<Item> items = new List<Item>();
			public bool balance;
			public JsonObject user = new JsonObject();
			public void Add(Item i) { if (!items.Contains(i)) items.Add(i); }
		}

		readonly State state;
		readonly GameServer server;
		readonly Dictionary<string, Func<Call, JsonNode>> open, authed;

		public Api(State state, GameServer server)
		{
			this.state = state;
			this.server = server;
			open = new Dictionary<string, Func<Call, JsonNode>>(StringComparer.OrdinalIgnoreCase) {
				["APICheckLatestVersion"] = CheckVersion,
				["LondonGetCMSVersionFromClientVersion"] = CmsVersion,
				["londonGetAPIVersion"] = c => new JsonObject { ["api_version"] = State.Str(state.Cms, "api_version") ?? "3" },
				["londongetAllConfigs"] = c => new JsonObject { ["data"] = Compress(state.CmsText) },
				["APIGetUser"] = GetUser,
			};
			authed = new Dictionary<string, Func<Call, JsonNode>>(StringComparer.OrdinalIgnoreCase);
			AddUserHandlers();
			AddItemHandlers();
			AddLevelHandlers();
			AddEconomyHandlers();
			AddSocialHandlers();
			AddClanHandlers();
		}

		public IEnumerable<string> Endpoints { get { return open.Keys.Concat(authed.Keys); } }

		// The asset server's images: the files of the images folder, by name.
		HttpResponse Image(string name)
		{
			string path = server.Settings.PathOf(Path.Combine("images", Path.GetFileName(name)));
			if (!File.Exists(path)) return Error(404, "Not found");
			return new HttpResponse(200, "") { ContentType = "image/png", Data = File.ReadAllBytes(path) };
		}

		public HttpResponse Handle(HttpRequest request)
		{
			if (request.Path.Contains("/bor_configs/")) return new HttpResponse(200, server.RemoteConfig());
			if (request.Path.StartsWith("/images/")) return Image(request.Path.Substring(8));
			if (!request.Path.StartsWith("/api/")) return Error(404, "Not found");
			string name = request.Path.Substring(5).Trim('/');
			Func<Call, JsonNode> handler;
			Call call = new Call { R = request };
			try
			{
				lock (state.Lock)
				{
					string token;
					request.Headers.TryGetValue("token", out token);
					if (open.TryGetValue(name, out handler))
					{
						call.P = state.ByToken(token);
						if (!string.IsNullOrEmpty(token) && call.P == null) return Error(401, "Session expired");
					}
					else if (authed.TryGetValue(name, out handler))
					{
						call.P = state.ByToken(token);
						if (call.P == null) return Error(401, "Session expired");
					}
					else return Error(404, "Unknown endpoint " + name);
					JsonNode reply = handler(call);
					return new HttpResponse(200, reply == null ? "{}" : reply.ToJsonString(State.Json));
				}
			}
			catch (ApiError e) { return Error(e.Status, e.Message); }
		}

		static HttpResponse Error(int status, string message)
		{
			return new HttpResponse(status, new JsonObject { ["error"] = message }.ToJsonString(State.Json));
		}

		static string Compress(string text)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (ZlibStream zlib = new ZlibStream(output, CompressionMode.Compress))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					zlib.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		static int CompareVersions(string a, string b)
		{
			Version va, vb;
			if (!Version.TryParse(a ?? "", out va) || !Version.TryParse(b ?? "", out vb)) return 0;
			return va.CompareTo(vb);
		}

		JsonNode CheckVersion(Call c)
		{
			string version;
			c.R.Headers.TryGetValue("X-Game-Version", out version);
			return new JsonObject { ["should_force_update"] = CompareVersions(version, server.Settings.clientVersion) < 0 ? 1 : 0 };
		}

		JsonNode CmsVersion(Call c)
		{
			if (CompareVersions(c.Need("client_version"), server.Settings.clientVersion) < 0)
				return new JsonObject { ["should_force_update"] = 1 };
			return new JsonObject { ["should_force_update"] = 0, ["data_version"] = State.Str(state.Cms, "data_version") ?? "1" };
		}

		JsonNode GetUser(Call c)
		{
			Player p = state.ByUuid(c.Need("uuid"));
			if (p != null && c.P != null && c.P != p) throw new ApiError(401, "Session expired");
			if (p == null)
				p = state.NewPlayer(null);
			else
				p.new_user = false;
			JsonObject reply = state.Login(p);
			p.stamina = state.CurrentStamina(p);
			p.stamina_timestamp = State.Now;
			return reply;
		}

		#region Helpers
		// A reply in PlayerRO's shape with what the call changed: equipments before characters.
		public JsonObject Reply(Call c, JsonObject extra = null)
		{
			JsonObject o = extra ?? new JsonObject();
			if (c.C.user.Count > 0) o["user"] = c.C.user;
			if (c.C.balance) o["balance"] = state.Balance(c.P);
			JsonArray e = state.Items(c.C.items, false), ch = state.Items(c.C.items, true);
			if (e.Count > 0) o["equipments"] = e;
			if (ch.Count > 0) o["characters"] = ch;
			o["currentTime"] = State.Now;
			c.P.items.RemoveAll(i => i.amount <= 0);
			return o;
		}

		static int Currency(Player p, string type)
		{
			switch (type)
			{
			case "hard_currency": case "hc1": return p.hard;
			case "soft_currency1": case "sc1": return p.soft1;
			case "soft_currency2": case "sc2": return p.soft2;
			default: throw new ApiError(400, "Unknown currency " + type);
			}
		}

		// Adds (or with a negative amount, takes) a currency; 422 when the player has too little.
		static void Pay(Call c, string type, int amount)
		{
			if (amount == 0) return;
			if (Currency(c.P, type) + amount < 0) throw new ApiError(422, "Not enough currency");
			switch (type)
			{
			case "hard_currency": case "hc1": c.P.hard += amount; break;
			case "soft_currency1": case "sc1": c.P.soft1 += amount; break;
			default: c.P.soft2 += amount; break;
			}
			c.C.balance = true;
		}

		// Gives a reward by id: a currency, stamina, exp, trophies or fame, else a character or equipment CMS id.
		void Give(Call c, string id, int amount)
		{
			if (string.IsNullOrEmpty(id) || amount <= 0) return;
			switch (id)
			{
			case "hard_currency": case "soft_currency1": case "soft_currency2": case "hc1": case "sc1": case "sc2": Pay(c, id, amount); return;
			case "stamina": case "energy":
				state.SetStamina(c.P, state.CurrentStamina(c.P) + amount);
				c.C.user["stamina"] = c.P.stamina; c.C.user["stamina_timestamp"] = c.P.stamina_timestamp;
				return;
			case "exp":
				int before = state.Level(c.P.exp);
				c.C.user["exp"] = c.P.exp += amount;
				if (state.Level(c.P.exp) > before)
				{
					state.SetStamina(c.P, Math.Max(state.CurrentStamina(c.P), state.MaxStamina(c.P)));
					c.C.user["stamina"] = c.P.stamina; c.C.user["stamina_timestamp"] = c.P.stamina_timestamp;
				}
				return;
			case "trophies": case "tp": c.P.trophies += amount; c.C.user["trophies"] = c.P.trophies; return;
			case "fame": Pay(c, "soft_currency2", amount); return;
			}
			if (state.Find("characters", "id", id) != null)
				for (int n = 0; n < amount; n++) c.C.Add(state.AddItem(c.P, id, true));
			else if (state.Find("equipments", "id", id) != null)
			{
				if (State.Int(state.Find("equipments", "id", id), "stackable_amount") > 0) c.C.Add(state.AddItem(c.P, id, false, amount));
				else for (int n = 0; n < amount; n++) c.C.Add(state.AddItem(c.P, id, false));
			}
			else throw new ApiError(404, "Unknown reward " + id);
		}

		Item Own(Call c, string iuid)
		{
			Item i = c.P.Find(iuid);
			if (i == null || i.amount <= 0) throw new ApiError(404, "Item not found");
			return i;
		}

		static List<string> Strings(JsonNode array)
		{
			List<string> list = new List<string>();
			if (array is JsonArray a) foreach (JsonNode n in a) if (n != null) list.Add(n.ToString());
			return list;
		}
		#endregion
	}
}
