// Stand-in for the game's HTTP API: the player's own endpoints (account, stamina, teams, items,
// levels).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
	public partial class Api
	{
		void AddUserHandlers()
		{
			authed["APIProlongSession"] = c => new JsonObject { ["currentTime"] = State.Now };
			authed["APISaveLoginDays"] = c => {
				c.P.stat["consecutive_login_days"] = c.P.consecutive_login_days = (int)double.Parse(c.Need("consecutive_login_days"), CultureInfo.InvariantCulture);
				c.P.stat["total_login_days"] = c.P.total_login_days = (int)double.Parse(c.Need("total_login_days"), CultureInfo.InvariantCulture);
				return new JsonObject { ["stat"] = c.P.stat.DeepClone() };
			};
			authed["APIChangeUserName"] = c => {
				string name = c.Need("username").Trim();
				if (name.Length == 0 || name.Length > 24) throw new ApiError(422, "Invalid username");
				c.C.user["username"] = c.P.username = name;
				return Reply(c);
			};
			authed["APISyncStamina"] = c => { StaminaChanged(c, state.CurrentStamina(c.P)); return Reply(c); };
			authed["APIRefillStamina"] = c => {
				if (state.CurrentStamina(c.P) >= state.MaxStamina(c.P)) throw new ApiError(422, "Stamina is full");
				Pay(c, "hard_currency", -state.Config("STAMINA_REFILL_PRICE", 10));
				StaminaChanged(c, state.MaxStamina(c.P));
				return Reply(c);
			};
			authed["APISetLeader"] = c => {
				Item i = Own(c, c.Need("iuid"));
				if (!i.isCharacter) throw new ApiError(422, "Not a character");
				c.C.user["leader"] = c.P.leader = i.iuid;
				return Reply(c);
			};
			authed["APISaveTeams"] = c => {
				JsonArray teams = c.J("teams") as JsonArray ?? throw new ApiError(400, "Bad parameter teams");
				foreach (JsonNode t in teams)
					foreach (JsonNode m in (t["characters"] as JsonArray) ?? new JsonArray())
						if (!(c.P.Find(State.Str(m, "iuid")) is Item i) || !i.isCharacter) throw new ApiError(422, "Unknown character in team");
				c.P.teams = teams;
				c.C.user["teams"] = teams.DeepClone();
				return Reply(c);
			};
			authed["APIGetFinishedUserLessons"] = c => new JsonObject { ["lesson_keys"] = new JsonArray(c.P.lessons.Select(l => (JsonNode)l).ToArray()) };
			authed["APIFinishedUserLessons"] = c => {
				foreach (string key in Strings(c.J("lesson_keys"))) c.P.lessons.Add(key);
				return new JsonObject { ["lesson_keys"] = new JsonArray(c.P.lessons.Select(l => (JsonNode)l).ToArray()) };
			};
			authed["APIAddTeamSlot"] = c => AddTeamSlot(c, false);
			authed["APIAddTeamSlotPremium"] = c => AddTeamSlot(c, true);
		}

		void StaminaChanged(Call c, int stamina)
		{
			state.SetStamina(c.P, stamina);
			c.C.user["stamina"] = c.P.stamina;
			c.C.user["stamina_timestamp"] = c.P.stamina_timestamp;
		}

		JsonNode AddTeamSlot(Call c, bool premium)
		{
			int slot = c.P.team_slots + 1;
			if (state.Find("game_config", "key", "TEAM_SLOT_" + slot + "_UNLOCKS_AT_LEVEL") == null) throw new ApiError(422, "No more team slots");
			if (premium)
				Pay(c, "hard_currency", -state.Config("TEAM_SLOT_" + slot + "_UNLOCK_EARLY_PRICE", 0));
			else
			{
				if (state.Level(c.P.exp) < state.Config("TEAM_SLOT_" + slot + "_UNLOCKS_AT_LEVEL", 0)) throw new ApiError(422, "Level too low");
				Pay(c, "soft_currency1", -state.Config("TEAM_SLOT_" + slot + "_UNLOCKS_NORMALLY_SC1_PRICE", 0));
			}
			c.C.user["team_slots"] = c.P.team_slots = slot;
			c.C.balance = true;
			return Reply(c);
		}

		#region Items
		void AddItemHandlers()
		{
			authed["APISetLockItem"] = c => {
				Item i = Own(c, c.Need("iuid"));
				string v = c.Need("is_locked");
				i.locked = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
				c.C.Add(i);
				return Reply(c);
			};
			authed["APISellItem"] = c => {
				foreach (JsonNode e in (c.J("items") as JsonArray) ?? new JsonArray())
				{
					Item i = Own(c, State.Str(e, "iuid"));
					int amount = Math.Max(1, State.Int(e, "amount", 1));
					if (amount > i.amount) throw new ApiError(422, "Not enough items");
					if (i.locked || i.iuid == c.P.leader || InTeam(c.P, i) || Carrier(c.P, i) != null) throw new ApiError(422, "Item cannot be sold");
					JsonNode info = state.ItemInfo(i);
					Pay(c, "soft_currency1", amount * Interpolate(State.Int(info, "sc1_min_sell_price"), State.Int(info, "sc1_max_sell_price"), State.Int(info, "max_level", 1), i.level));
					i.amount -= amount;
					DropWorn(c.P, i);
					c.C.Add(i);
				}
				return Reply(c);
			};
			authed["APIExpandCharacterSlot"] = c => Expand(c, "CHAR");
			authed["APIExpandEquipmentSlot"] = c => Expand(c, "EQUIP");
			authed["APIUpgradeItem"] = c => {
				Item target = Own(c, c.Need("iuid"));
				JsonNode info = state.ItemInfo(target);
				int max = State.Int(info, "max_level", 1);
				if (target.level >= max) throw new ApiError(422, "Item is at its highest level");
				List<string> materials = Strings(c.J("material_iuids"));
				if (materials.Count == 0) throw new ApiError(400, "No materials");
				Pay(c, "soft_currency1", -State.Int(info, "sc1_cost_for_consuming") * materials.Count);
				double gain = 0;
				foreach (string iuid in materials)
				{
					Item m = Own(c, iuid);
					if (m == target || m.locked || m.iuid == c.P.leader || InTeam(c.P, m) || Carrier(c.P, m) != null) throw new ApiError(422, "Item cannot be used as material");
					JsonNode mi = state.ItemInfo(m);
					double rate = m.level >= State.Int(mi, "max_level", 1) ? 2 : 1;
					if (m.isCharacter == target.isCharacter && State.Str(mi, target.isCharacter ? "elemental" : "item_type") == State.Str(info, target.isCharacter ? "elemental" : "item_type")) rate *= 1.5;
					gain += Math.Floor(State.Int(mi, "exp_worth") * rate);
					m.amount -= 1;
					DropWorn(c.P, m);
					c.C.Add(m);
				}
				int bonus = state.Random(10) == 0 ? 2 : state.Random(4) == 0 ? 1 : 0;
				if (bonus > 0) gain *= double.Parse(state.ConfigString("FUSION_BONUS_" + bonus + "_BONUS_MULTIPLIER", bonus == 1 ? "1.5" : "2"), CultureInfo.InvariantCulture);
				AddExp(target, info, (int)gain);
				c.C.Add(target);
				return new JsonObject { ["playerRO"] = Reply(c), ["bonusUpgrade"] = bonus };
			};
			authed["APIEvolveItem"] = c => {
				Item i = Own(c, c.Need("iuid"));
				Evolve(c, i, true);
				return Reply(c);
			};
			authed["APICharacterUpgrade"] = c => {
				Item i = Own(c, c.Need("cuid"));
				JsonNode info = state.ItemInfo(i);
				if (i.level >= State.Int(info, "max_level", 1)) throw new ApiError(422, "Item is at its highest level");
				Pay(c, "soft_currency1", -State.Int(info, "sc1_cost_for_consuming") * i.level);
				i.level++; i.exp = 0;
				return new JsonObject { ["character"] = state.ItemJson(i), ["balance"] = state.Balance(c.P) };
			};
			authed["APICharacterEvolve"] = c => {
				Item i = Own(c, c.Need("cuid"));
				Evolve(c, i, false);
				return new JsonObject { ["character"] = state.ItemJson(i), ["balance"] = state.Balance(c.P) };
			};
			authed["APIEquipItem"] = c => Equip(c, true);
			authed["APIUnequipItem"] = c => Equip(c, false);
			authed["APIEquipAbility"] = c => {
				Item ch = Own(c, c.Need("character_iuid"));
				string[] slot;
				if (!ch.isCharacter || !ch.abilitySlots.TryGetValue(c.I("slot_cms_id"), out slot)) throw new ApiError(404, "Slot not found");
				string ability = c.Need("ability_id"), source = c.Need("ability_source_iuid");
				Item src = Own(c, source);
				if (src != ch && Carrier(c.P, src) != ch) throw new ApiError(422, "The ability's item is not worn by the character");
				if (!Strings(AbilitiesOf(src)).Contains(ability)) throw new ApiError(422, "The item has no such ability");
				if (slot[0] != ability || slot[1] != source)
					Pay(c, state.ConfigString("CHANGE_ABILITY_COST_CURRENCY_TYPE", "soft_currency1"), -state.Config("CHANGE_ABILITY_COST_CURRENCY_AMOUNT", 0));
				slot[0] = ability; slot[1] = source;
				c.C.Add(ch);
				c.C.balance = true;
				return Reply(c);
			};
		}

		JsonArray AbilitiesOf(Item i)
		{
			JsonArray list = new JsonArray();
			foreach (string a in (State.Str(state.ItemInfo(i), "abilities") ?? "").Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries)) list.Add(a.Trim());
			return list;
		}

		static int Interpolate(int min, int max, int maxLevel, int level)
		{
			if (level >= maxLevel) return max;
			if (level <= 1) return min;
			return min + (max - min) * (level - 1) / (maxLevel - 1);
		}

		static bool InTeam(Player p, Item i)
		{
			foreach (JsonNode t in p.teams)
				foreach (JsonNode m in (t["characters"] as JsonArray) ?? new JsonArray())
					if (State.Str(m, "iuid") == i.iuid) return true;
			return false;
		}

		// A character sold or used up takes what it wore with it, as the client drops it. Not sent
		// back: the client has dropped it already and would take it, merged after the characters,
		// for a new item.
		static void DropWorn(Player p, Item ch)
		{
			if (ch.amount > 0) return;
			foreach (string iuid in ch.equipSlots.Values)
				if (p.Find(iuid) is Item worn) worn.amount = 0;
		}

		static Item Carrier(Player p, Item equipment)
		{
			return equipment.isCharacter ? null : p.items.FirstOrDefault(ch => ch.isCharacter && ch.amount > 0 && ch.equipSlots.ContainsValue(equipment.iuid));
		}

		static void AddExp(Item i, JsonNode info, int gain)
		{
			int max = State.Int(info, "max_level", 1);
			int perLevel = Math.Max(1, State.Int(info, "exp_required_to_max_level", 100) / Math.Max(1, max - 1));
			long total = (long)(i.level - 1) * perLevel + i.exp + gain;
			i.level = (int)Math.Min(max, 1 + total / perLevel);
			i.exp = i.level >= max ? 0 : (int)(total % perLevel);
		}

		void Evolve(Call c, Item i, bool materials)
		{
			JsonNode info = state.ItemInfo(i);
			string next = State.Str(info, "next_evolution");
			if (string.IsNullOrEmpty(next) || state.Find(i.isCharacter ? "characters" : "equipments", "id", next) == null) throw new ApiError(422, "Item cannot evolve");
			if (i.level < State.Int(info, "max_level", 1)) throw new ApiError(422, "Item is not at its highest level");
			string needed = State.Str(info, "evo_mat_needed");
			if (materials && !string.IsNullOrEmpty(needed))
				foreach (JsonNode m in (JsonNode.Parse(needed) as JsonArray) ?? new JsonArray())
				{
					int amt = State.Int(m, "amt", 1);
					foreach (Item mat in c.P.items.Where(x => !x.isCharacter && x.cms == State.Str(m, "id") && x != i && !x.locked && Carrier(c.P, x) == null).ToList())
					{
						int take = Math.Min(amt, mat.amount);
						mat.amount -= take; amt -= take;
						c.C.Add(mat);
						if (amt == 0) break;
					}
					if (amt > 0) throw new ApiError(422, "Missing evolution materials");
				}
			Pay(c, "soft_currency1", -State.Int(info, "sc1_required_for_evolution"));
			i.cms = next; i.level = 1; i.exp = 0;
			state.OwnAbilities(i);
			c.C.Add(i);
		}

		JsonNode Expand(Call c, string kind)
		{
			bool ch = kind == "CHAR";
			int current = ch ? c.P.character_capacity : c.P.equipment_capacity;
			int step = state.Config(kind + "_INV_MAX_CAPACITY_EXPAND_AMOUNT", 5);
			if (current + step > state.Config(kind + "_INV_MAX_CAPACITY_UPGRADE_LIMIT", 300)) throw new ApiError(422, "Capacity is at its limit");
			Pay(c, "hard_currency", -state.Config(kind + "_INV_MAX_CAPACITY_EXPAND_HC1_PRICE", 1));
			if (ch) c.C.user["character_capacity"] = c.P.character_capacity += step;
			else c.C.user["equipment_capacity"] = c.P.equipment_capacity += step;
			return Reply(c);
		}

		// Equip puts item_iuid in the character's slot (an item already there is used up, as the
		// game's "upgrade pays for itself"), with its ability in the ability slot; unequip empties
		// the slot for the item's unequip cost.
		JsonNode Equip(Call c, bool equip)
		{
			Item ch = Own(c, c.Need("character_iuid"));
			int slotId = c.I("slot_cms_id");
			if (!ch.isCharacter || !ch.equipSlots.ContainsKey(slotId)) throw new ApiError(404, "Slot not found");
			Item item = Own(c, c.Need("item_iuid"));
			if (item.isCharacter) throw new ApiError(422, "Not an equipment");
			JsonNode slotInfo = state.Find("equipment_slot", "id", slotId.ToString());
			Item old = ch.equipSlots[slotId] == null ? null : c.P.Find(ch.equipSlots[slotId]);
			if (equip)
			{
				JsonNode info = state.ItemInfo(item);
				if (State.Str(slotInfo, "item_type") != null && State.Str(info, "item_type") != State.Str(slotInfo, "item_type")) throw new ApiError(422, "The item does not fit the slot");
				if (State.Int(info, "req_char_min_lv") > ch.level) throw new ApiError(422, "Character level too low");
				Item carrier = Carrier(c.P, item);
				if (carrier != null && carrier != ch) throw new ApiError(422, "The item is worn by another character");
				if (old == item) throw new ApiError(422, "The item is already in the slot");
				if (old != null)
				{
					old.amount = 0;
					c.C.Add(old);
					ClearAbility(ch, old);
				}
				ch.equipSlots[slotId] = item.iuid;
				string abilitySlot = c.S("ability_slot_cms_id"), ability = c.S("ability_id");
				int a;
				if (int.TryParse(abilitySlot, out a) && ch.abilitySlots.ContainsKey(a) && !string.IsNullOrEmpty(ability) && Strings(AbilitiesOf(item)).Contains(ability))
					ch.abilitySlots[a] = new[] { ability, item.iuid };
			}
			else
			{
				if (old != item) throw new ApiError(422, "The item is not in the slot");
				JsonNode info = state.ItemInfo(item);
				Pay(c, State.Str(info, "unequip_cost_currency_type") ?? "soft_currency1", -State.Int(info, "unequip_cost_currency_amount"));
				ch.equipSlots[slotId] = null;
				ClearAbility(ch, item);
				c.C.Add(item);
			}
			c.C.Add(ch);
			c.C.balance = true;
			return Reply(c);
		}

		static void ClearAbility(Item ch, Item source)
		{
			foreach (string[] s in ch.abilitySlots.Values) if (s[1] == source.iuid) s[1] = null;
		}
		#endregion

		#region Levels
		void AddLevelHandlers()
		{
			authed["APIStartLevel"] = c => {
				string id = c.Need("level_id");
				JsonNode level = state.Find("levels", "id", id) ?? throw new ApiError(404, "Level not found");
				int stamina = state.CurrentStamina(c.P), cost = State.Int(level, "stamina_cost");
				if (stamina < cost) throw new ApiError(422, "Not enough stamina");
				Pay(c, "soft_currency1", -State.Int(level, "sc1_cost"));
				Pay(c, "hard_currency", -State.Int(level, "hc1_cost"));
				string helper = c.S("helper_uuid");
				if (!string.IsNullOrEmpty(helper) && helper != "-1" && helper != "0" && state.ByUuid(helper) == null) throw new ApiError(404, "Helper not found");
				StaminaChanged(c, stamina - cost);
				c.P.currentLevel = id;
				c.P.levelUsedFriendHelper = Bool(c.S("used_friends_helper"));
				return Reply(c);
			};
			authed["APIContinueLevel"] = c => {
				if (c.P.currentLevel == null) throw new ApiError(422, "No level in play");
				Pay(c, "hard_currency", -state.Config("CONTINUE_PRICE", 5));
				return Reply(c);
			};
			authed["APIUserLevelsInfo"] = c => new JsonObject { ["played_levels"] = state.PlayedLevels(c.P) };
			authed["APIFinishLevel"] = c => {
				// A lost level sends its rewards, balance and stats empty.
				JsonNode balance = string.IsNullOrEmpty(c.S("balance")) ? null : c.J("balance");
				JsonNode stat = string.IsNullOrEmpty(c.S("stat")) ? null : c.J("stat");
				List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>();
				foreach (JsonNode r in (string.IsNullOrEmpty(c.S("reward_items")) ? null : c.J("reward_items")) as JsonArray ?? new JsonArray())
					rewards.Add(new KeyValuePair<string, int>(State.Str(r, "cms_id"), State.Int(r, "amount", 1)));
				// The score is the trophies of the chests picked up.
				rewards.Add(new KeyValuePair<string, int>("trophies", c.I("score")));
				return FinishLevel(c, c.Need("level_id"), c.I("score"), Bool(c.S("battle_win")), State.Int(balance, "soft_currency1"), State.Int(balance, "soft_currency2"),
					State.Int(stat, "total_enemies_defeated"), State.Int(stat, "highest_damage"), rewards);
			};
			authed["APILondonFinishNormalLevel"] = c => FinishLevel(c, c.Need("level_id"), c.I("score"), true, Int(c, "chest_sc1"), 0,
				Int(c, "total_enemies_defeated"), Int(c, "highest_damage"), ChestCharacters(c));
			authed["APILondonFinishSpecialEvent"] = c => FinishLevel(c, c.Need("level_id"), c.I("score"), true, Int(c, "chest_sc1"), 0,
				Int(c, "total_enemies_defeated"), Int(c, "highest_damage"), ChestCharacters(c).Concat(new[] { new KeyValuePair<string, int>("trophies", Int(c, "chest_tp")) }).ToList());
		}

		// chest_characters: a map of character id to count, or a list of ids.
		static List<KeyValuePair<string, int>> ChestCharacters(Call c)
		{
			JsonNode chests = string.IsNullOrEmpty(c.S("chest_characters")) ? null : c.J("chest_characters");
			if (chests is JsonObject map) return map.Select(kv => new KeyValuePair<string, int>(kv.Key, State.Int(map, kv.Key, 1))).ToList();
			return Strings(chests).Select(id => new KeyValuePair<string, int>(id, 1)).ToList();
		}

		static bool Bool(string s) { return s != null && (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)); }
		static int Int(Call c, string name) { int v; return int.TryParse(c.S(name), out v) ? v : 0; }

		// Ends the level started by APIStartLevel: the level's rewards on a win, the chests picked
		// up (within the level's limits), the played-level record and the stats.
		JsonNode FinishLevel(Call c, string id, int score, bool win, int chestSc1, int chestSc2, int enemies, int damage, List<KeyValuePair<string, int>> items)
		{
			JsonNode level = state.Find("levels", "id", id);
			// A level that costs no stamina (the tutorial's) is played without being started.
			if (c.P.currentLevel != id && State.Int(level, "stamina_cost") > 0) throw new ApiError(422, "Level not started");
			c.P.currentLevel = null;
			bool isEvent = State.Int(level, "is_event") == 1;
			JsonObject played;
			bool first = !c.P.playedLevels.TryGetValue(id, out played);
			if (first) c.P.playedLevels[id] = played = State.PlayedLevel(id, 0, 0);
			played["play_count"] = State.Int(played, "play_count") + 1;
			played["last_score"] = score;
			played["max_score"] = Math.Max(score, State.Int(played, "max_score"));
			string prefix = isEvent ? "event_" : "stage_";
			c.P.stat[prefix + (win ? "win_count" : "lose_count")] = State.Int(c.P.stat, prefix + (win ? "win_count" : "lose_count")) + 1;
			int won = State.Int(c.P.stat, prefix + "win_count");
			c.P.stat[prefix + "win_percentage"] = (double)won / (won + State.Int(c.P.stat, prefix + "lose_count"));
			c.P.stat["total_enemies_defeated"] = State.Int(c.P.stat, "total_enemies_defeated") + Math.Max(0, enemies);
			c.P.stat["highest_damage"] = Math.Max(State.Int(c.P.stat, "highest_damage"), damage);
			if (win)
			{
				Give(c, "exp", State.Int(level, "reward_xp"));
				Give(c, "soft_currency1", State.Int(level, "reward_sc1"));
				Give(c, "trophies", State.Int(level, "reward_tp"));
				Give(c, "fame", State.Int(level, "reward_fame"));
				if (first || State.Int(played, "play_count") == 1) Give(c, "hard_currency", State.Int(level, "reward_hc1_once"));
				Give(c, "soft_currency1", Math.Min(Math.Max(0, chestSc1), Math.Max(State.Int(level, "max_total_chest_value_for_sc1"), 0)));
				Give(c, "soft_currency2", Math.Max(0, chestSc2));
				int limit = State.Int(level, "max_chest_count_for_character_chest_pool") + State.Int(level, "max_chest_count_for_equipment_chest_pool") + State.Int(level, "max_chest_count_for_boss_chest_pool");
				foreach (var r in items)
				{
					if (r.Key == "trophies") { Give(c, "trophies", Math.Min(r.Value, Math.Max(0, State.Int(level, "max_total_chest_value_for_tp")))); continue; }
					if (limit-- <= 0) throw new ApiError(422, "More chests than the level holds");
					Give(c, r.Key, Math.Max(1, r.Value));
				}
			}
			return Reply(c, new JsonObject { ["played_levels"] = new JsonArray(played.DeepClone()), ["stat"] = c.P.stat.DeepClone() });
		}
		#endregion
	}
}
