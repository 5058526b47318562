// Stand-in for the game's HTTP API: gacha, store purchases (signed receipts only), promo codes,
// milestones, daily reward, inbox and achievements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStub
{
	public partial class Api
	{
		void AddEconomyHandlers()
		{
			authed["APIGacha"] = Gacha;
			authed["APIBuyHardCurrency"] = c => Purchase(c, "iap_product", c.S("offer_id"));
			authed["APIBuyPackage"] = c => Purchase(c, "packages", c.Need("package_id"));
			authed["APIGetNoneExpiredPackage"] = c => new JsonObject {
				["packages"] = new JsonArray(state.List("packages").Select(p => State.Str(p, "id")).Where(id => id != null && !c.P.boughtPackages.Contains(id)).Select(id => (JsonNode)id).ToArray())
			};
			authed["APIExchangeCurrency"] = c => {
				int amount = c.I("amount");
				string currency = c.Need("currency");
				if (amount <= 0) throw new ApiError(400, "Bad amount");
				Currency(c.P, currency);
				Pay(c, "hard_currency", -ExchangePrice(amount));
				Pay(c, "soft_currency1", amount);
				return Reply(c);
			};
			authed["APIClaimPromoCode"] = c => {
				string code = c.Need("promo_code").Trim().ToUpperInvariant();
				JsonNode reward = server.Settings.promoCodes == null ? null : server.Settings.promoCodes[code];
				if (reward == null) throw new ApiError(404, "promo_code_not_found");
				if (!c.P.usedPromoCodes.Add(code)) throw new ApiError(443, "promo_code_used");
				Give(c, State.Str(reward, "item"), State.Int(reward, "amount"));
				return new JsonObject { ["reward"] = reward.DeepClone(), ["balance"] = new JsonObject { ["hard_currency"] = c.P.hard, ["soft_currency1"] = c.P.soft1 } };
			};
			authed["APIClaimPromotion"] = c => {
				JsonArray given = new JsonArray();
				foreach (JsonNode promo in (server.Settings.promotions == null ? null : server.Settings.promotions[c.Need("operator")]) as JsonArray ?? new JsonArray())
				{
					if (!c.P.claimedOffers.Add("promotion:" + State.Str(promo, "promo_id"))) continue;
					Give(c, State.Str(promo, "item"), State.Int(promo, "itemdata"));
					given.Add(promo.DeepClone());
				}
				if (given.Count == 0) throw new ApiError(450, "No promotion");
				return new JsonObject { ["promotions"] = given, ["balance"] = new JsonObject { ["hard_currency"] = c.P.hard } };
			};
			authed["APIGetMileStone"] = c => new JsonObject {
				["totalGiftPoint"] = c.P.gift_points,
				["claimed"] = new JsonArray(c.P.claimedMilestones.Select(m => (JsonNode)m).ToArray())
			};
			authed["APIClaimMileStone"] = c => {
				string id = c.Need("milestone_id");
				JsonNode m = state.Find("milestones", "id", id) ?? throw new ApiError(404, "Milestone not found");
				if (State.Int(m, "gift_point") > c.P.gift_points) throw new ApiError(422, "Not enough gift points");
				if (!c.P.claimedMilestones.Add(id)) throw new ApiError(422, "Milestone already claimed");
				AddInbox(c.P, 0, State.Str(m, "reward_id"), State.Int(m, "reward_amt", 1), "MILESTONE_REWARD", id);
				return new JsonObject { ["totalGiftPoint"] = c.P.gift_points, ["claimed"] = new JsonArray(c.P.claimedMilestones.Select(x => (JsonNode)x).ToArray()) };
			};
			authed["APIGetDailyReward"] = c => {
				long today = State.Now / 86400;
				bool isNew = c.P.last_daily_reward / 86400 < today;
				if (isNew)
				{
					JsonArray days = state.List("daily_reward");
					bool streak = c.P.last_daily_reward / 86400 == today - 1;
					c.P.daily_day = streak && c.P.daily_day < days.Count ? c.P.daily_day + 1 : 1;
					c.P.last_daily_reward = State.Now;
					JsonNode reward = state.Find("daily_reward", "day", c.P.daily_day.ToString());
					if (reward != null) AddInbox(c.P, 0, State.Str(reward, "reward_id"), State.Int(reward, "reward_amt", 1), "DAILY_REWARD", c.P.daily_day.ToString());
				}
				return new JsonObject { ["day"] = c.P.daily_day, ["is_new"] = isNew };
			};
			authed["APIGetInbox"] = c => {
				if (c.Need("uuid") != c.P.uuid.ToString()) throw new ApiError(401, "Session expired");
				JsonArray list = new JsonArray();
				foreach (InboxEntry e in c.P.inbox.Where(e => e.claimed_at == 0 && (e.expiration_time == 0 || e.expiration_time > State.Now))) list.Add(InboxJson(e));
				return new JsonObject { ["inbox"] = list };
			};
			authed["APIClaimInbox"] = c => {
				foreach (string id in Strings(c.J("inbox_ids")))
				{
					InboxEntry e = c.P.inbox.FirstOrDefault(x => x.id == id);
					if (e == null || e.claimed_at != 0) throw new ApiError(404, "Inbox entry not found");
					if (e.expiration_time != 0 && e.expiration_time <= State.Now) throw new ApiError(422, "Inbox entry expired");
					// An entry with a Send button (action_type 1, a friend's ask) sends its stamina to the
					// asker, to claim from their inbox.
					if (e.action_type == 1) AddInbox(state.ByUuid(e.from.ToString()) ?? throw new ApiError(404, "Player not found"), c.P.uuid, "stamina", e.qty, "STAMINA_GIFT", c.P.username, 3);
					else Give(c, e.type == 3 ? "stamina" : e.type == 4 ? "fame" : e.item_id, e.qty);
					e.claimed_at = State.Now;
				}
				return Reply(c);
			};
			authed["APIGetAchievements"] = c => new JsonObject { ["achievements"] = new JsonArray(c.P.claimedAchievements.Select(a => (JsonNode)a).ToArray()) };
			authed["APIGetAchievementProperties"] = c => new JsonObject { ["achievement_data"] = c.P.achievementData.DeepClone() };
			authed["APISaveAchievementData"] = c => {
				if (!(c.J("achievement_data") is JsonObject data)) throw new ApiError(400, "Bad parameter achievement_data");
				foreach (var kv in data) c.P.achievementData[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
				return new JsonObject { ["achievement_data"] = c.P.achievementData.DeepClone() };
			};
			authed["APIClaimAchievement"] = c => {
				string id = c.Need("achievement_id");
				JsonNode a = state.Find("achievement_detail", "id", id) ?? throw new ApiError(404, "Achievement not found");
				foreach (JsonNode cond in (a["conditionsList"] as JsonArray) ?? new JsonArray())
				{
					double have, want = double.Parse(State.Str(cond, "target_value") ?? "0", CultureInfo.InvariantCulture);
					double.TryParse(State.Str(c.P.achievementData, State.Str(cond, "property")) ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out have);
					if (have < want) throw new ApiError(422, "Achievement not unlocked");
				}
				if (!c.P.claimedAchievements.Add(id)) throw new ApiError(422, "Achievement already claimed");
				foreach (JsonNode r in (a["rewardList"] as JsonArray) ?? new JsonArray()) Give(c, State.Str(r, "currency_type"), State.Int(r, "amount"));
				return Reply(c);
			};
		}

		JsonNode Gacha(Call c)
		{
			JsonNode ev = state.Find("gacha_events", "event_id", c.Need("event_id")) ?? throw new ApiError(404, "Gacha event not found");
			bool multiple = c.Need("gacha_type") == "multiple";
			string currency = State.Str(ev, "currency_type") ?? "hard_currency";
			Pay(c, currency, -State.Int(ev, multiple ? "currency_price_multi" : "currency_price"));
			bool equipment = State.Str(ev, "gacha_type") == "equipment";
			List<string> pool = state.List("gacha_events_char").Where(x => State.Str(x, "event_id") == State.Str(ev, "event_id")).Select(x => State.Str(x, "char_id")).ToList();
			List<KeyValuePair<string, double>> weighted = new List<KeyValuePair<string, double>>();
			if (pool.Count > 0) weighted.AddRange(pool.Select(id => new KeyValuePair<string, double>(id, 1)));
			else
				foreach (JsonNode info in state.List(equipment ? "equipments" : "characters"))
				{
					double w;
					double.TryParse(State.Str(info, multiple ? "default_gacha_distribution_multiple" : "default_gacha_distribution_single") ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out w);
					if (w > 0) weighted.Add(new KeyValuePair<string, double>(State.Str(info, "id"), w));
				}
			if (weighted.Count == 0) throw new ApiError(500, "Empty gacha pool");
			int count = multiple ? state.Config("GACHA_MULTIPLE_QUANTITY", 10) : 1;
			double total = weighted.Sum(w => w.Value);
			for (int n = 0; n < count; n++)
			{
				double roll = state.Random(1000000) / 1000000.0 * total;
				string pick = weighted.Last().Key;
				foreach (var w in weighted) { if (roll < w.Value) { pick = w.Key; break; } roll -= w.Value; }
				Give(c, pick, 1);
			}
			return Reply(c);
		}

		// A store purchase: the receipt (Google's originalJson) must carry the store's signature
		// (SHA1withRSA under the store key in the settings); the stand-in store never signs, so
		// without a key every receipt is refused (430), as a forged one would be.
		JsonNode Purchase(Call c, string list, string id)
		{
			string receipt = c.Need("receipt"), signature = c.S("signature");
			if (!Signed(receipt, signature)) throw new ApiError(430, "Receipt rejected");
			JsonNode r;
			try { r = JsonNode.Parse(receipt); } catch (System.Text.Json.JsonException) { throw new ApiError(430, "Receipt rejected"); }
			string order = State.Str(r, "orderId") ?? State.Str(r, "purchaseToken");
			if (order == null || state.Orders.Contains(order)) throw new ApiError(431, "Receipt already used");
			string productId = State.Str(r, "productId");
			JsonNode product = list == "packages" ? state.Find("packages", "id", id) : state.Find("iap_product", "product_id", productId);
			if (product == null || State.Str(product, "product_id") != productId) throw new ApiError(432, "Receipt does not match the product");
			state.Orders.Add(order);
			int gems = State.Int(product, "gems_value");
			JsonObject extra = new JsonObject();
			JsonNode offer = id == null || list == "packages" ? null : state.Find("iap_special_offers", "offer_id", id);
			if (offer != null && State.Str(offer, "product_id") == productId && c.P.claimedOffers.Add(id))
			{
				gems = State.Int(offer, "gems_value");
				extra["offer_id"] = id;
			}
			if (list == "packages") c.P.boughtPackages.Add(id);
			Give(c, "hard_currency", gems);
			foreach (JsonNode item in (product["items"] as JsonArray) ?? new JsonArray()) Give(c, State.Str(item, "id"), State.Int(item, "amount", 1));
			c.P.gift_points += State.Int(product, "gift_point");
			return Reply(c, extra);
		}

		bool Signed(string receipt, string signature)
		{
			string key = server.Settings.storePublicKey;
			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(signature)) return false;
			try
			{
				using (RSA rsa = RSA.Create())
				{
					rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key), out _);
					return rsa.VerifyData(Encoding.UTF8.GetBytes(receipt), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
				}
			}
			catch (FormatException) { return false; }
			catch (CryptographicException) { return false; }
		}

		// The hard currency that buys an amount of soft currency: the CMS hard_currency_exchange
		// rows (hc1), interpolated as ExchangeCurrencyService prices it.
		int ExchangePrice(int amount)
		{
			List<JsonNode> rows = state.List("hard_currency_exchange").Where(r => (State.Str(r, "hc_type") ?? "hc1") == "hc1").ToList();
			if (rows.Count == 0) throw new ApiError(500, "No exchange rates");
			if (amount <= State.Int(rows[0], "ranges")) return State.Int(rows[0], "hc_amount");
			for (int i = 1; i < rows.Count; i++)
				if (amount <= State.Int(rows[i], "ranges"))
				{
					double min = State.Int(rows[i - 1], "ranges"), max = State.Int(rows[i], "ranges"), minV = State.Int(rows[i - 1], "hc_amount"), maxV = State.Int(rows[i], "hc_amount");
					return (int)Math.Round((amount - min) / ((max - min) / (maxV - minV)) + minV, MidpointRounding.AwayFromZero);
				}
			throw new ApiError(422, "Amount too large to exchange");
		}

		public InboxEntry AddInbox(Player to, int from, string itemId, int qty, string message, string param, int type = -1)
		{
			bool character = state.Find("characters", "id", itemId ?? "") != null, equipment = state.Find("equipments", "id", itemId ?? "") != null;
			InboxEntry e = new InboxEntry {
				id = state.NextId("inbox"), from = from, to = to.uuid, item_id = itemId, qty = qty, title = message + "_TITLE", message = message,
				inventory_id = character ? 0 : equipment ? 1 : 2, type = type >= 0 ? type : character || equipment ? 2 : 1,
				create_time = State.Now, expiration_time = State.Now + 30 * 86400,
			};
			if (param != null) e.message_params.Add(param);
			to.inbox.Add(e);
			return e;
		}

		static JsonObject InboxJson(InboxEntry e)
		{
			return new JsonObject {
				["id"] = e.id, ["from"] = e.from, ["to"] = e.to, ["inventory_id"] = e.inventory_id, ["type"] = e.type,
				["title"] = e.title, ["message"] = e.message, ["message_params"] = e.message_params.DeepClone(), ["qty"] = e.qty,
				["item_id"] = e.item_id, ["action_type"] = e.action_type, ["create_time"] = e.create_time,
				["expiration_time"] = e.expiration_time, ["claimed_at"] = e.claimed_at,
			};
		}
	}
}
