// Stand-in for the game's backend data: the in-memory players, their items, clans and inboxes,
// with the CMS data the rules read, and the JSON shapes the game's parsers read (PlayerRO).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
	public class Item
	{
		public string iuid;
		public bool isCharacter;
		public string cms;
		public int level = 1, exp, amount = 1;
		public bool locked;
		public long created;
		// Characters: equipment slot id -> item iuid (null: empty); ability slot id -> ability and its source.
		public SortedDictionary<int, string> equipSlots = new SortedDictionary<int, string>();
		public SortedDictionary<int, string[]> abilitySlots = new SortedDictionary<int, string[]>();
	}

	public class InboxEntry
	{
		public string id, title, message, item_id;
		public int from, to, inventory_id = 2, type, qty, action_type;
		public JsonArray message_params = new JsonArray();
		public long create_time, expiration_time, claimed_at;
	}

	public class Player
	{
		public int uuid;
		public string access_token, username, facebook_id, clan_id, leader;
		public bool new_user = true;
		public int hard, soft1, soft2, stamina, exp, trophies, character_capacity, equipment_capacity, team_slots;
		public long stamina_timestamp, fame_sent_date, last_daily_reward;
		public Dictionary<int, long> fameSent = new Dictionary<int, long>();
		public int daily_day, gift_points, consecutive_login_days, total_login_days;
		public JsonArray teams = new JsonArray();
		public List<Item> items = new List<Item>();
		public HashSet<string> lessons = new HashSet<string>(), claimedMilestones = new HashSet<string>(),
			claimedAchievements = new HashSet<string>(), usedPromoCodes = new HashSet<string>(), claimedOffers = new HashSet<string>(),
			boughtPackages = new HashSet<string>(), socialFriends = new HashSet<string>(), invitedFacebookIds = new HashSet<string>();
		public JsonObject achievementData = new JsonObject();
		public JsonObject stat = new JsonObject();
		public Dictionary<string, JsonObject> playedLevels = new Dictionary<string, JsonObject>();
		public List<InboxEntry> inbox = new List<InboxEntry>();
		// The level started and not finished yet, with its helper.
		public string currentLevel;
		public bool levelUsedFriendHelper;

		public Item Find(string iuid) { return items.FirstOrDefault(i => i.iuid == iuid); }
	}

	public class Clan
	{
		public string id, name, description, logo, trophies_requirement, location;
		public int type;
		public Dictionary<int, int> members = new Dictionary<int, int>(); // uuid -> role
		public List<KeyValuePair<int, long>> requests = new List<KeyValuePair<int, long>>(); // uuid, timestamp
	}

	public class State
	{
		public readonly object Lock = new object();
		public readonly JsonObject Cms;
		public readonly string CmsText;
		public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
		public readonly Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();
		public readonly HashSet<string> Lobbies = new HashSet<string>(), Orders = new HashSet<string>();
		readonly Random random = new Random();
		int nextUuid = 1000, nextId = 1;
		// Item ids are unique in the process, as a real backend's are: a client that meets a second
		// server (tests) never takes a new item for one it has seen.
		static int nextIuid;

		public State(ServerSettings settings)
		{
			CmsText = File.ReadAllText(settings.PathOf(settings.cmsFile));
			Cms = JsonNode.Parse(CmsText).AsObject();
			string fb = settings.PathOf(settings.facebookFile);
			if (File.Exists(fb)) AddFacebookFriends(JsonNode.Parse(File.ReadAllText(fb)));
		}

		public static readonly System.Text.Json.JsonSerializerOptions Json = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
		public int Random(int max) { lock (random) return random.Next(max); }
		public string NextId(string prefix) { return prefix + (nextId++); }

		#region CMS
		public JsonArray List(string name) { return Cms[name] as JsonArray ?? new JsonArray(); }
		public JsonNode Find(string list, string key, string value)
		{
			return List(list).FirstOrDefault(e => e != null && e[key] != null && e[key].ToString() == value);
		}
		public int Config(string key, int defaultValue)
		{
			JsonNode c = Find("game_config", "key", key);
			int v;
			return c != null && int.TryParse(c["value"].ToString(), out v) ? v : defaultValue;
		}
		public string ConfigString(string key, string defaultValue)
		{
			JsonNode c = Find("game_config", "key", key);
			return c != null ? c["value"].ToString() : defaultValue;
		}
		public static int Int(JsonNode n, string key, int defaultValue = 0)
		{
			int v;
			return n != null && n[key] != null && int.TryParse(n[key].ToString(), out v) ? v : defaultValue;
		}
		public static string Str(JsonNode n, string key) { return n == null || n[key] == null ? null : n[key].ToString(); }
		public JsonNode ItemInfo(Item item) { return Find(item.isCharacter ? "characters" : "equipments", "id", item.cms); }
		public int Level(int exp)
		{
			int level = 1;
			foreach (JsonNode l in List("user_level")) if (Int(l, "exp_required") <= exp) level = Math.Max(level, Int(l, "user_level"));
			return level;
		}
		public int MaxStamina(Player p)
		{
			JsonNode l = Find("user_level", "user_level", Level(p.exp).ToString());
			return Int(l, "max_stamina", 20);
		}
		#endregion

		#region Players
		public Player NewPlayer(string username)
		{
			Player p = new Player { uuid = nextUuid++, access_token = Guid.NewGuid().ToString("N") };
			p.username = username ?? "Player" + p.uuid;
			p.hard = Config("PLAYER_INITIAL_HC_1", 100);
			p.soft1 = Config("PLAYER_INITIAL_SC_1", 1000);
			p.soft2 = Config("PLAYER_INITIAL_SC_2", 0);
			p.team_slots = Config("TEAM_SLOTS_DEFAULT", 1);
			p.character_capacity = Config("CHAR_INV_INITIAL_CAPACITY", 50);
			p.equipment_capacity = Config("EQUIP_INV_INITIAL_CAPACITY", 50);
			p.stamina = MaxStamina(p);
			p.stamina_timestamp = Now;
			foreach (string key in new[] { "stage_win_count", "stage_lose_count", "stage_win_percentage", "event_win_count", "event_lose_count", "event_win_percentage", "highest_damage", "total_enemies_defeated", "consecutive_login_days", "total_login_days" })
				p.stat[key] = 0;
			Players[p.uuid] = p;
			List<Item> team = new List<Item>();
			foreach (string cms in ConfigString("PLAYER_INITIAL_TEAM", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
				team.Add(AddItem(p, cms.Trim(), true));
			foreach (string cms in ConfigString("PLAYER_INITIAL_EQUIPMENTS", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
				AddItem(p, cms.Trim(), false);
			if (team.Count > 0) p.leader = team[0].iuid;
			JsonArray members = new JsonArray();
			for (int i = 0; i < team.Count; i++) members.Add(new JsonObject { ["iuid"] = team[i].iuid, ["position"] = i });
			p.teams.Add(new JsonObject { ["id"] = 0, ["characters"] = members });
			return p;
		}

		// Friends of the Facebook stand-in's user: players with their Facebook ids and some progress.
		void AddFacebookFriends(JsonNode facebook)
		{
			if (facebook == null || !(facebook["friends"] is JsonArray friends)) return;
			foreach (JsonNode f in friends)
			{
				Player p = NewPlayer(Str(f, "name"));
				p.facebook_id = Str(f, "id");
				p.new_user = false;
				p.exp = 50 * p.uuid % 500;
				p.trophies = 10 * (p.uuid % 7);
				JsonNode level = List("levels").FirstOrDefault();
				if (level != null) p.playedLevels[Str(level, "id")] = PlayedLevel(Str(level, "id"), 100 + p.uuid % 900, 1);
			}
		}

		public Player ByToken(string token) { return token == null ? null : Players.Values.FirstOrDefault(p => p.access_token == token); }
		public Player ByFacebook(string id) { return string.IsNullOrEmpty(id) ? null : Players.Values.FirstOrDefault(p => p.facebook_id == id); }
		public Player ByUuid(string uuid) { int u; Player p; return int.TryParse(uuid, out u) && Players.TryGetValue(u, out p) ? p : null; }

		public static JsonObject PlayedLevel(string id, int score, int count)
		{
			return new JsonObject { ["level_id"] = id, ["last_score"] = score, ["max_score"] = score, ["play_count"] = count };
		}

		public Item AddItem(Player p, string cms, bool isCharacter, int amount = 1)
		{
			Item item = new Item { iuid = (isCharacter ? "c" : "e") + System.Threading.Interlocked.Increment(ref nextIuid), isCharacter = isCharacter, cms = cms, amount = amount, created = Now };
			if (isCharacter)
			{
				foreach (JsonNode s in List("equipment_slot")) item.equipSlots[Int(s, "id")] = null;
				foreach (JsonNode s in List("ability_slot")) item.abilitySlots[Int(s, "id")] = new string[2];
				OwnAbilities(item);
			}
			else
			{
				JsonNode info = Find("equipments", "id", cms);
				Item stack = Int(info, "stackable_amount") > 0 ? p.items.FirstOrDefault(i => !i.isCharacter && i.cms == cms && i.amount > 0) : null;
				if (stack != null)
				{
					stack.amount += amount;
					return stack;
				}
			}
			p.items.Add(item);
			return item;
		}

		// Each empty ability slot takes the character's first own ability of the slot's type (a new
		// character, or one evolved into a form with more abilities).
		public void OwnAbilities(Item item)
		{
			List<JsonNode> own = (Str(Find("characters", "id", item.cms), "abilities") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(a => Find("abilities", "id", a.Trim())).Where(a => a != null).ToList();
			foreach (JsonNode s in List("ability_slot"))
			{
				JsonNode native = own.FirstOrDefault(a => Int(a, "type") == Int(s, "ability_type"));
				string[] slot;
				if (native != null && item.abilitySlots.TryGetValue(Int(s, "id"), out slot) && slot[1] == null)
				{
					slot[0] = Str(native, "id");
					slot[1] = item.iuid;
				}
			}
		}

		public int CurrentStamina(Player p)
		{
			int max = MaxStamina(p), secs = Config("SECONDS_TO_REGEN_ONE_STAMINA", 300);
			if (p.stamina >= max || secs <= 0) return p.stamina;
			return (int)Math.Min(max, p.stamina + (Now - p.stamina_timestamp) / secs);
		}

		public void SetStamina(Player p, int stamina)
		{
			p.stamina = stamina;
			p.stamina_timestamp = Now;
		}
		#endregion

		#region JSON
		public JsonObject ItemJson(Item i)
		{
			JsonObject o = new JsonObject {
				["iuid"] = i.iuid, ["level"] = i.level, ["exp"] = i.exp, ["amount"] = i.amount,
				["is_locked"] = i.locked, ["created_at"] = i.created,
			};
			if (!i.isCharacter)
			{
				o["equipment_cms_id"] = i.cms;
				return o;
			}
			o["character_cms_id"] = i.cms;
			JsonArray equip = new JsonArray(), ability = new JsonArray();
			foreach (var s in i.equipSlots)
				equip.Add(new JsonObject { ["slot_cms_id"] = s.Key, ["item_iuid"] = s.Value, ["slot_state"] = s.Value == null ? 0 : 1 });
			// Every slot of the CMS goes, an empty one as empty (a slot that never held an ability without one).
			foreach (var s in i.abilitySlots)
				ability.Add(new JsonObject { ["slot_cms_id"] = s.Key, ["ability_id"] = s.Value[0], ["ability_source_iuid"] = s.Value[1], ["slot_state"] = s.Value[1] == null ? 0 : 1 });
			o["equipment_slots"] = equip;
			o["ability_slots"] = ability;
			return o;
		}

		public JsonObject UserJson(Player p, bool full)
		{
			JsonObject u = new JsonObject { ["uuid"] = p.uuid, ["username"] = p.username, ["facebook_id"] = p.facebook_id, ["exp"] = p.exp, ["trophies"] = p.trophies, ["clan_id"] = p.clan_id };
			if (!full) return u;
			u["access_token"] = p.access_token;
			u["new_user"] = p.new_user;
			u["team_slots"] = p.team_slots;
			u["stamina"] = p.stamina;
			u["stamina_timestamp"] = p.stamina_timestamp;
			u["character_capacity"] = p.character_capacity;
			u["equipment_capacity"] = p.equipment_capacity;
			u["leader"] = p.leader;
			u["teams"] = p.teams.DeepClone();
			return u;
		}

		public JsonObject Balance(Player p)
		{
			return new JsonObject { ["hard_currency"] = p.hard, ["soft_currency1"] = p.soft1, ["soft_currency2"] = p.soft2 };
		}

		public JsonArray Items(IEnumerable<Item> items, bool characters)
		{
			JsonArray a = new JsonArray();
			foreach (Item i in items) if (i.isCharacter == characters) a.Add(ItemJson(i));
			return a;
		}

		public JsonArray PlayedLevels(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (JsonObject l in p.playedLevels.Values) a.Add(l.DeepClone());
			return a;
		}

		// The whole player (login): PlayerRO's sections plus those BaseUserService/UserService read.
		public JsonObject Login(Player p)
		{
			JsonArray pending = new JsonArray();
			foreach (Clan c in Clans.Values)
				foreach (var r in c.requests) if (r.Key == p.uuid) pending.Add(new JsonObject { ["clan_id"] = c.id, ["user_id"] = p.uuid });
			JsonArray offers = new JsonArray();
			foreach (string o in p.claimedOffers) offers.Add(o);
			JsonObject o2 = new JsonObject {
				["user"] = UserJson(p, true),
				["currency"] = Balance(p),
				["balance"] = Balance(p),
				["stat"] = p.stat.DeepClone(),
				["equipments"] = Items(p.items, false),
				["characters"] = Items(p.items, true),
				["clan_pending"] = pending,
				["claimed_offers"] = offers,
				["played_levels"] = PlayedLevels(p),
				["currentTime"] = Now,
			};
			if (p.fame_sent_date > 0) o2["fame_sent_date"] = p.fame_sent_date;
			return o2;
		}

		// Another player as friend lists, helpers and profiles show them.
		// fame_sent_date: when the viewer last sent this player fame.
		public JsonObject Public(Player p, Player viewer, bool withLeader)
		{
			JsonObject o = new JsonObject { ["user"] = UserJson(p, false), ["played_levels"] = PlayedLevels(p) };
			long sent;
			if (viewer != null && viewer.fameSent.TryGetValue(p.uuid, out sent)) o["fame_sent_date"] = sent;
			Item leader = p.Find(p.leader) ?? p.items.FirstOrDefault(i => i.isCharacter);
			if (withLeader && leader != null)
			{
				o["equipments"] = Items(p.items.Where(e => leader.equipSlots.ContainsValue(e.iuid)), false);
				o["characters"] = new JsonArray(ItemJson(leader));
			}
			return o;
		}
		#endregion
	}
}
