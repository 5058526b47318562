// Stand-in for the game's HTTP API: friends, Facebook links, fame, helpers, profiles,
// leaderboards, clans and co-op lobbies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
	public partial class Api
	{
		void AddSocialHandlers()
		{
			open["APIGetUUIDBySocialID"] = c => {
				Player p = state.ByFacebook(c.Need("social_id"));
				return new JsonObject { ["user"] = new JsonObject { ["uuid"] = p == null ? null : (JsonNode)p.uuid } };
			};
			authed["APISaveSocialID"] = c => {
				string id = c.Need("social_id");
				Player other = state.ByFacebook(id);
				if (other != null && other != c.P) throw new ApiError(422, "Validation error");
				c.P.facebook_id = id;
				foreach (Player inviter in state.Players.Values.Where(p => p.invitedFacebookIds.Contains(id) && !p.claimedOffers.Contains("invite:" + id)))
				{
					inviter.claimedOffers.Add("invite:" + id);
					AddInbox(inviter, c.P.uuid, "hard_currency", state.Config("FACEBOOK_INVITE_REWARD", 5), "FACEBOOK_INVITE_REWARD", c.P.username);
				}
				c.C.user["facebook_id"] = id;
				return Reply(c);
			};
			authed["APIUpdateSocialFriends"] = c => {
				List<string> ids = Strings(c.J("social_ids"));
				if (c.S("operation") == "remove") c.P.socialFriends.ExceptWith(ids);
				else c.P.socialFriends.UnionWith(ids);
				return new JsonObject { ["success"] = 1 };
			};
			authed["APIGetFriends"] = c => {
				JsonArray list = new JsonArray();
				foreach (Player f in Friends(c.P)) list.Add(state.Public(f, c.P, false));
				return list;
			};
			authed["APIGetFriendsInfo"] = c => {
				JsonArray list = new JsonArray();
				foreach (string id in Strings(c.J("social_ids")))
				{
					Player f = state.ByFacebook(id);
					if (f != null) list.Add(new JsonObject { ["fb_id"] = id, ["uuid"] = f.uuid, ["username"] = f.username });
				}
				return new JsonObject { ["friends"] = list };
			};
			authed["APIGetFacebookInvitedAndRewarded"] = c => {
				if (c.Need("uuid") != c.P.uuid.ToString()) throw new ApiError(401, "Session expired");
				JsonArray invited = new JsonArray(), rewarded = new JsonArray();
				foreach (string id in c.P.invitedFacebookIds)
				{
					invited.Add(id);
					if (c.P.claimedOffers.Contains("invite:" + id)) rewarded.Add(id);
				}
				return new JsonObject { ["invited"] = invited, ["rewarded"] = rewarded };
			};
			authed["APISendInboxMessage"] = c => {
				if (c.Need("from_social_id") != c.P.facebook_id) throw new ApiError(422, "Validation error");
				string to = c.Need("to_social_id");
				int type = c.I("type");
				Player target = state.ByFacebook(to);
				if (type == 4) c.P.invitedFacebookIds.Add(to);
				else if (type == 3)
				{
					// An ask for stamina: the friend sees it with a Send button (action_type 1); sending
					// it (APIClaimInbox) gives the asker the stamina.
					if (target == null) throw new ApiError(404, "Player not found");
					InboxEntry e = AddInbox(target, c.P.uuid, "stamina", state.Config("STAMINA_SEND_AMOUNT", 1), "STAMINA_ASK", c.P.username, 3);
					e.inventory_id = 2;
					e.action_type = 1;
				}
				else throw new ApiError(400, "Bad parameter type");
				return new JsonObject { ["success"] = 1 };
			};
			authed["APISendFame"] = c => {
				if (c.Need("uuid") != c.P.uuid.ToString()) throw new ApiError(401, "Session expired");
				int reward = state.Config("FAME_AWARD_IF_USED_HELPER_FROM_FRIEND", 10), hours = state.Config("SEND_FAME_DELAY_HOURS", 24), total = 0;
				JsonArray receivers = new JsonArray();
				foreach (string uuid in Strings(c.J("fame_receivers_uuid")))
				{
					Player f = state.ByUuid(uuid) ?? throw new ApiError(404, "Player not found");
					long last;
					if (f == c.P || c.P.fameSent.TryGetValue(f.uuid, out last) && State.Now - last < hours * 3600L) continue;
					c.P.fameSent[f.uuid] = c.P.fame_sent_date = State.Now;
					AddInbox(f, c.P.uuid, "fame", reward, "FAME_RECEIVED", c.P.username, 4);
					total += reward;
					receivers.Add(state.Public(f, c.P, false));
				}
				Give(c, "fame", total);
				c.C.balance = true;
				return Reply(c, new JsonObject { ["fame_reward"] = total, ["fame_receivers"] = receivers });
			};
			authed["APIHelpers"] = c => {
				JsonArray list = new JsonArray();
				List<Player> friends = Friends(c.P).ToList();
				foreach (Player h in friends.Concat(state.Players.Values.Where(p => p != c.P && !friends.Contains(p))).Take(state.Config("MAX_HELPERS_TO_DISPLAY_FRONTEND", 20)))
					if (h.items.Any(i => i.isCharacter)) list.Add(state.Public(h, c.P, true));
				return list;
			};
			authed["APILondonGetUserProfile"] = c => {
				Player p = state.ByUuid(c.Need("uuid")) ?? throw new ApiError(404, "Player not found");
				JsonObject user = state.UserJson(p, false);
				user["stat"] = p.stat.DeepClone();
				user["leader"] = p.leader;
				List<string> team = p.teams.Count > 0 ? ((p.teams[0]["characters"] as JsonArray) ?? new JsonArray()).Select(m => State.Str(m, "iuid")).ToList() : new List<string>();
				return new JsonObject { ["user"] = user, ["characters"] = state.Items(p.items.Where(i => team.Contains(i.iuid) || team.Count == 0), true) };
			};
			authed["APILeaderboardGet"] = c => {
				JsonArray list = new JsonArray();
				int position = 1;
				foreach (Player p in state.Players.Values.OrderByDescending(p => p.trophies).ThenByDescending(p => p.exp).Take(50))
					list.Add(new JsonObject { ["position"] = position++, ["score"] = p.trophies, ["exp"] = p.exp, ["uuid"] = p.uuid, ["username"] = p.username });
				return new JsonObject { ["leaderboard"] = list };
			};
			authed["APIGetTopClanLeaderboard"] = c => {
				JsonArray list = new JsonArray();
				foreach (Clan clan in state.Clans.Values.OrderByDescending(Points).Take(50))
					list.Add(new JsonObject { ["clan_name"] = clan.name, ["member"] = clan.members.Count, ["score"] = Points(clan), ["clan_logo"] = clan.logo });
				return new JsonObject { ["leaderboard"] = list };
			};
			authed["APICreateLobby"] = c => {
				string id = c.Need("lobby_id");
				if (!state.Lobbies.Add(id)) throw new ApiError(422, "Lobby exists");
				return new JsonObject { ["lobby_id"] = id };
			};
			authed["APIDestroyLobby"] = c => {
				string id = c.Need("lobby_id");
				if (!state.Lobbies.Remove(id)) throw new ApiError(404, "Lobby not found");
				server.Chat.RemoveSaved(c.S("clan_id"), c.S("timestamp"));
				return new JsonObject { ["lobby_id"] = id };
			};
		}

		IEnumerable<Player> Friends(Player p)
		{
			return state.Players.Values.Where(f => f != p && f.facebook_id != null && p.socialFriends.Contains(f.facebook_id));
		}

		#region Clans
		int Points(Clan clan) { return clan.members.Keys.Sum(u => state.Players[u].trophies); }

		JsonObject ClanJson(Clan clan)
		{
			return new JsonObject {
				["id"] = clan.id, ["clan_name"] = clan.name, ["clan_description"] = clan.description, ["clan_logo"] = clan.logo,
				["clan_type"] = clan.type, ["clan_trophies_requirement"] = clan.trophies_requirement, ["clan_location"] = clan.location,
				["clan_points"] = Points(clan).ToString(), ["member_count"] = clan.members.Count,
			};
		}

		JsonArray Members(Clan clan)
		{
			JsonArray list = new JsonArray();
			foreach (var m in clan.members)
			{
				Player p = state.Players[m.Key];
				list.Add(new JsonObject { ["uuid"] = p.uuid, ["username"] = p.username, ["trophies"] = p.trophies, ["exp"] = p.exp, ["role"] = m.Value });
			}
			return list;
		}

		JsonArray Clans(IEnumerable<Clan> clans)
		{
			JsonArray list = new JsonArray();
			foreach (Clan clan in clans.Take(20)) list.Add(ClanJson(clan));
			return list;
		}

		Clan GetClan(Call c)
		{
			Clan clan;
			if (!state.Clans.TryGetValue(c.Need("clan_id"), out clan)) throw new ApiError(404, "Clan not found");
			return clan;
		}

		// The caller's role in the clan (1 leader .. 4 member); 422 unless it is at most maxRole.
		static int Role(Call c, Clan clan, int maxRole)
		{
			int role;
			if (!clan.members.TryGetValue(c.P.uuid, out role) || role > maxRole) throw new ApiError(422, "Not allowed in this clan");
			return role;
		}

		void ReadClan(Call c, Clan clan)
		{
			clan.name = c.Need("clan_name").Trim();
			if (state.Clans.Values.Any(x => x != clan && x.name.Equals(clan.name, StringComparison.OrdinalIgnoreCase))) throw new ApiError(422, "Clan name taken");
			clan.description = c.S("clan_description") ?? "";
			clan.logo = c.S("clan_logo") ?? "";
			clan.type = Math.Clamp(Int(c, "clan_type"), 0, 2);
			clan.trophies_requirement = c.S("clan_trophies_requirement") ?? "0";
			clan.location = c.S("clan_location") ?? "";
		}

		// A clan message said by the server for a player: the message a request carries (CHAT_MESSAGE_FORMAT
		// filled in) or one of the given type with the clan id as its parameter.
		void Post(string room, Player p, string type, string text, long sentAt)
		{
			JsonObject m = new JsonObject { ["type"] = type, ["message"] = text ?? "", ["sender"] = p.uuid, ["sender_name"] = p.username, ["parameters"] = new JsonArray(), ["save"] = "1" };
			server.Chat.Post(room, m, sentAt);
		}

		void PostCarried(Call c, Clan clan)
		{
			JsonObject m;
			try { m = JsonNode.Parse(c.S("message") ?? "") as JsonObject; }
			catch (System.Text.Json.JsonException) { m = null; }
			if (m != null) server.Chat.Post(clan.id, m, State.Now);
		}

		void Answer(Clan clan, Player p, string type)
		{
			JsonObject m = new JsonObject { ["type"] = type, ["message"] = clan.name, ["sender"] = p.uuid, ["sender_name"] = p.username, ["parameters"] = new JsonArray(clan.id), ["save"] = "0" };
			server.Chat.Post(state.ConfigString("CHAT_DEFAULT_ROOM", "defaultRoom"), m, State.Now);
		}

		void Join(Clan clan, Player p)
		{
			if (p.clan_id != null) throw new ApiError(448, "Already in a clan");
			if (clan.members.Count >= state.Config("MAX_CLAN_MEMBERS_SIZE", 50)) throw new ApiError(442, "Clan is full");
			clan.members[p.uuid] = 4;
			p.clan_id = clan.id;
			foreach (Clan other in state.Clans.Values) other.requests.RemoveAll(r => r.Key == p.uuid);
		}

		void AddClanHandlers()
		{
			authed["APIGetClanInformation"] = c => {
				Clan clan = GetClan(c);
				return new JsonObject { ["clan_info"] = ClanJson(clan), ["clan_members"] = Members(clan) };
			};
			authed["APICreateClan"] = c => {
				if (c.P.clan_id != null) throw new ApiError(448, "Already in a clan");
				Clan clan = new Clan { id = state.NextId("clan") };
				ReadClan(c, clan);
				Pay(c, "soft_currency1", -state.Config("CLAN_CREATE_PRICE", 2000));
				state.Clans[clan.id] = clan;
				Join(clan, c.P);
				clan.members[c.P.uuid] = 1;
				return new JsonObject { ["clan_id"] = clan.id, ["balance"] = state.Balance(c.P) };
			};
			authed["APIGetRandomClans"] = c => new JsonObject { ["clans"] = Clans(state.Clans.Values.Where(x => x.type != 0 && x.id != c.P.clan_id).OrderBy(x => state.Random(1000))) };
			authed["APISearchClan"] = c => {
				string name = c.S("clan_name") ?? "";
				return new JsonObject { ["clans"] = Clans(state.Clans.Values.Where(x => x.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)) };
			};
			authed["APIJoinClanImmediately"] = c => {
				Clan clan = GetClan(c);
				int required;
				if (clan.type != 2) throw new ApiError(422, "Clan is not open");
				if (int.TryParse(clan.trophies_requirement, out required) && c.P.trophies < required) throw new ApiError(422, "Not enough trophies");
				Join(clan, c.P);
				Post(clan.id, c.P, "JOIN_IMMEDIATE", c.S("message"), State.Now);
				return new JsonObject { ["clan_id"] = clan.id };
			};
			authed["APIJoinClanRequest"] = c => {
				Clan clan = GetClan(c);
				if (clan.type == 0) throw new ApiError(422, "Clan is closed");
				if (c.P.clan_id != null) throw new ApiError(448, "Already in a clan");
				if (clan.requests.Any(r => r.Key == c.P.uuid)) throw new ApiError(422, "Request already sent");
				long now = State.Now;
				clan.requests.Add(new KeyValuePair<int, long>(c.P.uuid, now));
				Post(clan.id, c.P, "JOIN", c.S("message"), now);
				return new JsonObject { ["clan_id"] = clan.id, ["timestamp"] = now };
			};
			authed["APIEditClanInformation"] = c => {
				Clan clan = GetClan(c);
				Role(c, clan, 2);
				ReadClan(c, clan);
				return new JsonObject { ["clan_info"] = ClanJson(clan) };
			};
			authed["APIChangeClanMemberRole"] = c => {
				Clan clan = GetClan(c);
				int mine = Role(c, clan, 2), target, role = c.I("role");
				Player p = state.ByUuid(c.Need("uuid"));
				if (p == null || !clan.members.TryGetValue(p.uuid, out target)) throw new ApiError(404, "Member not found");
				if (role < 1 || role > 4 || target <= mine && mine != 1 || role < mine) throw new ApiError(422, "Not allowed in this clan");
				if (role == 1) clan.members[c.P.uuid] = 2;
				clan.members[p.uuid] = role;
				PostCarried(c, clan);
				return new JsonObject { ["clan_members"] = Members(clan) };
			};
			authed["APILeaveClan"] = c => {
				Clan clan = GetClan(c);
				Player p = state.ByUuid(c.Need("uuid"));
				int role;
				if (p == null || !clan.members.TryGetValue(p.uuid, out role)) throw new ApiError(404, "Member not found");
				if (p != c.P && Role(c, clan, 3) >= role) throw new ApiError(422, "Not allowed in this clan");
				PostCarried(c, clan);
				clan.members.Remove(p.uuid);
				p.clan_id = null;
				if (clan.members.Count == 0) state.Clans.Remove(clan.id);
				else if (role == 1) clan.members[clan.members.OrderBy(m => m.Value).First().Key] = 1;
				return new JsonObject { ["clan_id"] = clan.id };
			};
			authed["APIAcceptJoinClanRequest"] = c => {
				Clan clan = GetClan(c);
				Role(c, clan, 3);
				Player p = state.ByUuid(c.Need("uuid"));
				if (p == null || !clan.requests.Any(r => r.Key == p.uuid)) throw new ApiError(441, "No such join request");
				clan.requests.RemoveAll(r => r.Key == p.uuid);
				server.Chat.RemoveSaved(clan.id, c.S("timestamp"));
				Join(clan, p);
				Post(clan.id, p, "JOIN_ACCEPTED", "", State.Now);
				Answer(clan, p, "JOIN_ACCEPTED");
				return new JsonObject { ["clan_members"] = Members(clan) };
			};
			authed["APIRejectClanRequest"] = c => {
				Clan clan = GetClan(c);
				Role(c, clan, 3);
				Player p = state.ByUuid(c.Need("uuid"));
				if (p == null || clan.requests.RemoveAll(r => r.Key == p.uuid) == 0) throw new ApiError(441, "No such join request");
				server.Chat.RemoveSaved(clan.id, c.S("timestamp"));
				Answer(clan, p, "REJECT");
				return new JsonObject { ["clan_id"] = clan.id };
			};
		}
		#endregion
	}
}
