using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameHost;
using GameServerStub;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TouchScreen;

// Gacha, purchases, exchange, offers, promotions, milestones, daily reward, inbox, achievements and
// special events, driven from the world map as the UI drives them, against the stand-in servers.
[Collection("Engine")]
public class EconomyTests : IDisposable
{
	static readonly string DataPath = TestData.Folder;
	/// <summary>
	/// Device files that DeleteLocalFiles clears at each boot, so one test's pending purchase,
	/// offer progress, badges or reminders do not reach the next.
	/// </summary>
	static readonly string[] LocalFiles = { "pending_transaction", "offers_progress", "promoService", "Notifications", "SpecialEventsBadge", "RateUsDialog" };

	readonly GameServer server;
	// The market's signing key: the server holds its public half, as it holds the store's.
	readonly RSA market = RSA.Create(2048);
	/// <summary>
	/// Counter behind the receipts' order ids and tokens; it belongs to this test instance, as
	/// xunit makes a new instance for each test.
	/// </summary>
	int orders;

	public EconomyTests()
	{
		// Only the public half is exported, as base64 of its SubjectPublicKeyInfo, into the
		// server's settings.
		server = TestData.NewStart(settings => settings.storePublicKey = Convert.ToBase64String(market.ExportSubjectPublicKeyInfo()));
		// Reset before the test as well as after, so no MarketAnswer from an earlier test remains.
		SoomlaStore.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		SoomlaStore.Reset();
		server.Dispose();
		market.Dispose();
	}

	// A paid purchase as Google Play reports it: the order, signed with the market's key.
	Dictionary<string, string> Receipt(string productId, string payload, RSA signer)
	{
		// Receipts of one test get distinct ids: the first is token.1 with order GPA.1, the next
		// token.2 with GPA.2.
		string token = "token." + (++orders);
		// The payload goes through JsonSerializer so it lands in the JSON as a quoted, escaped
		// string; an empty payload becomes "".
		string json = "{\"orderId\":\"GPA." + orders + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0,\"developerPayload\":" + System.Text.Json.JsonSerializer.Serialize(payload) + ",\"purchaseToken\":\"" + token + "\"}";
		// Signed over the UTF-8 bytes of exactly this JSON text with SHA1 and PKCS#1 v1.5 padding,
		// the SHA1withRSA form Google Play uses, so the server must check the same bytes it
		// receives as originalJson.
		string signature = Convert.ToBase64String(signer.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
		return new Dictionary<string, string> { { "token", token }, { "orderId", "GPA." + orders }, { "originalJson", json }, { "signature", signature } };
	}

	void StorePays(RSA signer = null)
	{
		// From here on the store answers a purchase with a paid receipt for the item's product id
		// and the game's payload; a signer other than market gives a receipt the server cannot
		// verify.
		SoomlaStore.MarketAnswer = (item, payload) => StoreEvents.RaiseMarketPurchase(item, payload, Receipt(((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId, payload, signer ?? market));
	}

	// Boots a player past the tutorial to the world map, the arrival's pop-ups left open.
	GameServerStub.Player BootToArrival(Action<GameServerStub.Player> setUp = null)
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		GameServerStub.Player p = server.State.Players[uuid];
		// The change is made on the server's record before Boot.Start, so the client's first load
		// sees it.
		if (setUp != null) setUp(p);
		Boot.Start(DataPath, server, uuid);
		// Cleared after Boot.Start and before the first frame, so the boot starts without this
		// device's earlier files.
		DeleteLocalFiles();
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		return p;
	}

	GameServerStub.Player BootToWorldMap(Action<GameServerStub.Player> setUp = null)
	{
		GameServerStub.Player p = BootToArrival(setUp);
		// The pop-ups of the arrival (daily reward, then an offer) come one after another.
		for (int popUp = 0; popUp < 3; popUp++)
		{
			CloseDialogs();
			EngineHost.Run(2f);
		}
		return p;
	}

	// Files this device keeps between runs (the stand-in server starts anew for each test).
	static void DeleteLocalFiles()
	{
		foreach (string file in LocalFiles) File.Delete(Util.GetDataPath(file));
		foreach (string file in Directory.GetFiles(Util.GetDataPath(""), "LoginDays*")) File.Delete(file);
	}

	// Stops this test's server and starts one on its CMS as the change leaves it.
	GameServer StartWithCms(Action<System.Text.Json.Nodes.JsonObject> change)
	{
		// Reads the CMS file the current server runs on; the change edits this copy.
		System.Text.Json.Nodes.JsonObject cms = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(server.Settings.PathOf(server.Settings.cmsFile))).AsObject();
		change(cms);
		string file = Path.Combine(Path.GetTempPath(), "london-economy-cms.json");
		File.WriteAllText(file, cms.ToJsonString());
		ServerSettings settings = server.Settings;
		// The same settings object is kept and edited, so the new server keeps this test's ports
		// and other settings with only cmsFile changed; the old server is stopped first.
		server.Dispose();
		settings.cmsFile = file;
		// The caller owns the returned server; the tests dispose it with using.
		return GameServer.Start(settings);
	}

	/// <summary>
	/// Looked up by tag on every read, so it finds the UI manager of whichever scene is loaded.
	/// </summary>
	static UIManager UI { get { return GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>(); } }

	static PlayerRO Player { get { return ApiHandleService<PlayerService>.Instance.player; } }

	static T Open<T>() where T : Component
	{
		// The first such component whose object is active, or null when there is none; tests use
		// null to check that a dialog closed.
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
	}

	static void CloseDialogs()
	{
		// Every active dialog is asked to close all dialogs, then one simulated second passes.
		foreach (InfinityDialogAbstractClass dialog in UnityEngine.Object.FindObjectsOfType<InfinityDialogAbstractClass>().Where(d => d.gameObject.activeInHierarchy))
			dialog.CloseAllDialogs();
		EngineHost.Run(1f);
	}

	static void TapScreen()
	{
		EngineHost.Click(GameObject.Find("GachaUI"));
		EngineHost.Run(1f);
	}

	#region Gacha
	static LondonSummonConfirmDialog ConfirmSummon(string eventId, bool multiple)
	{
		UI.ShowGachaEvents();
		EngineHost.Run(1f);
		// First throws if the event has no row in the list.
		GachaEventItem item = Open<LondonGachaEventsDialog>().list.GetComponentsInChildren<GachaEventItem>().First(i => i.gachaEventID == eventId);
		Tap(multiple ? item.multipleGachaButton.button : item.singleGachaButton.button);
		// The confirm dialog, or null if the tap opened none.
		return Open<LondonSummonConfirmDialog>();
	}

	[Fact]
	public void SummonPaysTheEventPriceAndRevealsTheNewCharacterThenReturnsToTheMap()
	{
		GameServerStub.Player p = BootToWorldMap();
		int characters = p.items.Count(i => i.isCharacter);

		Tap(ConfirmSummon("gacha_char_normal", false).confirmButton.GetComponent<Button>());
		EngineHost.Run(2f);

		Assert.Equal("Gacha", Application.loadedLevelName);
		// Players here start with 100 gems and 1000 coins, as the other tests check; one normal
		// summon costs 30, leaving 70 on the server and the same 70 in the client's balance.
		Assert.Equal(100 - 30, p.hard);
		Assert.Equal(characters + 1, p.items.Count(i => i.isCharacter));
		PlayerCharacterRO reward = Assert.Single(ApiHandleService<GachaService>.Instance.rewardCharacters);
		// The reward must be one of these two characters; which one is not fixed.
		Assert.Contains(reward.characterInfo.id, new[] { "F2-11", "F4-11" });
		Assert.Equal(70, Player.balance.HardCurrency);
		Assert.Contains(Player.characters, c => c.iuid == reward.iuid);
		Assert.Equal(reward.characterInfo.Name, GameObject.Find("GachaUI/name").GetComponent<Text>().text);

		// Two taps on the gacha screen, then three seconds for the world map to load.
		TapScreen();
		TapScreen();
		EngineHost.Run(3f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}

	[Fact]
	public void AnEventRunsOnItsCycleDayFromTheMinuteOfItsStartTime()
	{
		// Day 1 of a CMS of a server started for this test was five days ago: today is day 5 of a
		// five-day cycle, when the day-5 event runs. The hidden event starts every day at 10:30.
		using (GameServer cycleServer = StartWithCms(cms =>
		{
			cms["game_config"].AsArray().First(c => c["key"].ToString() == "GACHA_EVENT_DAY_1_REFERENCE_DATE")["value"] = DateTime.Now.Date.AddDays(-5).ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			cms["gacha_events"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"event_id\": \"gacha_day5\", \"day\": 5, \"duration\": 3600, \"everyday\": 0, \"allDay\": true, \"start_time\": \"00:00\", \"poster_url\": \"\"}"));
			cms["gacha_events"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"event_id\": \"gacha_hidden\", \"day\": 0, \"duration\": 3600, \"everyday\": 1, \"allDay\": false, \"start_time\": \"10:30\", \"poster_url\": \"\"}"));
		}))
		{
			Boot.Start(DataPath, cycleServer, Boot.PlayerWithTutorialDone(cycleServer));
			RunUntilScene("WorldMap");

			// ?. turns a missing event into null, so the test fails on the comparison instead of
			// throwing.
			Assert.Equal(DateTime.Now.Date, GachaEventService.Instance.GetAvailableGachaEvent("gacha_day5")?.StartDate);
			Assert.Equal(DateTime.Now.Date.AddHours(10).AddMinutes(30), GachaEventService.Instance.GetGachaEvent("gacha_hidden").StartDate);
		}
	}
	#endregion

	#region Purchases
	static IAPItem OpenShopRow(string productId, string offerId = null)
	{
		// With an offer id the shop opens with that offer's prices; null opens the plain gem list.
		UI.OnButtonShowIAPDialogGems(offerId);
		EngineHost.Run(1f);
		return Open<LondonIAPDialog>().list.GetComponentsInChildren<IAPItem>().First(i => i.Product.product_id == productId);
	}

	[Fact]
	public void BuyingGemsStaysUnpaidWhileTheStoreCancels()
	{
		GameServerStub.Player p = BootToWorldMap();

		// No StorePays here: MarketAnswer stays as SoomlaStore.Reset left it, and the test expects
		// the purchase to end unpaid with no pending file.
		Tap(OpenShopRow("gems_small").buyButton);

		Assert.Null(Open<LondonIAPDialog>());
		Assert.Equal(100, p.hard);
		Assert.Equal(0, p.gift_points);
		Assert.Equal(100, Player.balance.HardCurrency);
		Assert.False(File.Exists(Util.GetDataPath("pending_transaction")));
	}

	[Fact]
	public void TheGemShopOfTheMapShowsItsListWithoutTabs()
	{
		BootToWorldMap();

		Assert.True(OpenShopRow("gems_small").gameObject.activeInHierarchy);
		Assert.Null(Find("tabs/topupTabButton"));
	}

	[Fact]
	public void APaidPurchaseWithAnOfferGivesTheOfferGemsOnce()
	{
		GameServerStub.Player p = BootToWorldMap();
		StorePays();

		IAPItem row = OpenShopRow("gems_large", "offer_gems_large");
		// The row shows the offer's 900 gems; the first purchase gives those 900 and 10 gift
		// points.
		Assert.Equal("900", row.productCurrencyPromo.text);
		Tap(row.buyButton);

		Assert.Null(Open<LondonIAPDialog>());
		Assert.Equal(100 + 900, p.hard);
		Assert.Equal(10, p.gift_points);
		Assert.Equal(1000, Player.balance.HardCurrency);
		Assert.False(File.Exists(Util.GetDataPath("pending_transaction")));

		// A second purchase through the same offer gives 700, not 900, so the offer gems came only
		// once: 1000 + 700 = 1700.
		Tap(OpenShopRow("gems_large", "offer_gems_large").buyButton);
		Assert.Equal(1000 + 700, p.hard);
	}

	[Fact]
	public void AReceiptNotSignedByTheStoreIsRefusedAndDropped()
	{
		GameServerStub.Player p = BootToWorldMap();
		using (RSA forger = RSA.Create(2048))
		{
			// The forger's signature does not check against the market's public key the server
			// holds, so the receipt is refused, gems stay at 100 and no pending file is left.
			StorePays(forger);
			Tap(OpenShopRow("gems_small").buyButton);
		}

		Assert.Equal(100, p.hard);
		Assert.Equal(100, Player.balance.HardCurrency);
		Assert.StartsWith("Error while buying hard currency", IAPService.Instance.CurrentErrorMessage);
		Assert.False(File.Exists(Util.GetDataPath("pending_transaction")));
	}

	[Fact]
	public void APendingPurchaseIsSentAgainAtTheNextStart()
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		// A receipt made without the store, as if an earlier run had paid and stopped before the
		// server heard of it.
		Dictionary<string, string> receipt = Receipt("gems_small", "", market);
		Boot.Start(DataPath, server, uuid);
		DeleteLocalFiles();
		LocalDataService files = Singleton<LocalDataService>.Instance;
		// Written after DeleteLocalFiles and before any frame, so the boot finds only this pending
		// purchase: its category, receipt JSON and signature.
		files.SetValueToFile("category", IAPService.IAPCategoryHardCurrency, "pending_transaction", LocalFileMode.Update);
		files.SetValueToFile("receipt", receipt["originalJson"], "pending_transaction", LocalFileMode.Update);
		files.SetValueToFile("signature", receipt["signature"], "pending_transaction", LocalFileMode.Update);
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);

		// 100 starting gems plus the 60 of gems_small; the file is gone once the server has taken
		// the purchase.
		Assert.Equal(160, server.State.Players[uuid].hard);
		Assert.False(File.Exists(Util.GetDataPath("pending_transaction")));
	}
	#endregion

	#region Exchange
	static CurrencyExchangeItem OpenExchangeRow(string name)
	{
		UI.OnButtonShowIAPDialogCoins();
		EngineHost.Run(1f);
		return Open<LondonIAPDialog>().list.GetComponentsInChildren<CurrencyExchangeItem>().First(i => i.productName.text == name);
	}

	[Fact]
	public void ExchangingGemsForCoinsPaysThePriceOfTheRates()
	{
		GameServerStub.Player p = BootToWorldMap();

		CurrencyExchangeItem row = OpenExchangeRow("Bag of Coins");
		Assert.Equal("8", row.productPrice.text);
		Tap(row.tradeButton);

		// The Bag of Coins costs 8 gems for 1000 coins: 100 - 8 = 92 gems and 1000 + 1000 = 2000
		// coins, on the server and in the client.
		Assert.Equal(100 - 8, p.hard);
		Assert.Equal(1000 + 1000, p.soft1);
		Assert.Equal(92, Player.balance.HardCurrency);
		Assert.Equal(2000, Player.balance.SoftCurrency1);
	}

	[Fact]
	public void AnExchangeBeyondTheGemsIsRefusedBeforeAnyRequest()
	{
		GameServerStub.Player p = BootToWorldMap();

		CurrencyExchangeItem row = OpenExchangeRow("Chest of Coins");
		Assert.Equal("256", row.productPrice.text);
		Tap(row.tradeButton);

		// The Chest costs 256 gems against the 100 held, so nothing changes on the server and the
		// refusal shows as an in-game notification.
		Assert.Equal(100, p.hard);
		Assert.Equal(1000, p.soft1);
		Assert.Equal("You don't have enough gems!", Singleton<InGameNotificationManager>.Instance.GetComponentInChildren<Text>(true).text);
	}
	#endregion

	#region Promotion packs
	[Fact]
	public void APaidPromotionPackGivesItsGemsAndItemsAndLeavesTheList()
	{
		GameServerStub.Player p = BootToWorldMap();
		StorePays();

		UI.ShowPromotionPack();
		EngineHost.Run(1f);
		PromotionPackDialog dialog = Open<PromotionPackDialog>();
		PromotionPackEntry entry = Assert.Single(dialog.list.GetComponentsInChildren<PromotionPackEntry>());
		Assert.Equal("Starter Pack", entry.titleText.text);
		Tap(entry.purchaseButton);

		// The pack gives 100 gems, the W1-12 equipment and 2 gift points; afterwards the list is
		// empty and its empty-list text shows.
		Assert.Equal(100 + 100, p.hard);
		Assert.Contains(p.items, i => i.cms == "W1-12" && !i.isCharacter);
		Assert.Equal(2, p.gift_points);
		Assert.Equal(200, Player.balance.HardCurrency);
		Assert.Contains(Player.equipments, e => e.equipmentInfo.id == "W1-12");
		Assert.Empty(dialog.list.GetComponentsInChildren<PromotionPackEntry>());
		Assert.True(dialog.emptyListText.gameObject.activeSelf);
	}
	#endregion

	#region Milestones
	[Fact]
	public void ClaimingAReachedMilestoneSendsItsRewardToTheInbox()
	{
		// The player starts with one gift point: the dialog shows 1/10, the first entry can be
		// claimed and the second cannot.
		GameServerStub.Player p = BootToWorldMap(player => player.gift_points = 1);

		UI.ShowTopupMilestone();
		EngineHost.Run(1f);
		TopupMilestoneDialog dialog = Open<TopupMilestoneDialog>();
		Assert.Equal("1/10", dialog.rewardPointCountText.text);
		TopupMilestoneEntry[] entries = dialog.list.GetComponentsInChildren<TopupMilestoneEntry>();
		Assert.False(entries[1].claimButton.interactable);
		Tap(entries[0].claimButton);

		Assert.Contains("milestone_1", p.claimedMilestones);
		// The claim sends its reward as an inbox entry of 20, which the client's inbox list holds
		// afterwards too.
		GameServerStub.InboxEntry reward = Assert.Single(p.inbox, e => e.message == "MILESTONE_REWARD");
		Assert.Equal(20, reward.qty);
		Assert.True(entries[0].checkMark.gameObject.activeSelf);
		Assert.False(entries[0].claimButton.gameObject.activeSelf);
		Assert.Contains(ApiHandleService<InboxService>.Instance.InboxDataList, e => e.id == reward.id);
	}
	#endregion

	#region Inbox
	GameServerStub.InboxEntry Mail(string itemId, int qty, int type, int inventory = 2)
	{
		// A fresh id from the server for each mail; it expires one day (86400 seconds) after now,
		// and the type and inventory codes pass through as given.
		return new GameServerStub.InboxEntry { id = server.State.NextId("test"), item_id = itemId, qty = qty, type = type, inventory_id = inventory, title = "GIFT", message = "GIFT",
			create_time = GameServerStub.State.Now, expiration_time = GameServerStub.State.Now + 86400 };
	}

	static LondonInboxTabDialog OpenInbox()
	{
		UI.OpenMessageDialog();
		EngineHost.Run(1f);
		return Open<LondonInboxTabDialog>();
	}

	static InboxUIItem Row(LondonInboxTabDialog inbox, string id)
	{
		return inbox.scrollRect.content.GetComponentsInChildren<InboxUIItem>().First(r => r.Entry != null && r.Entry.id == id);
	}

	[Fact]
	public void ClaimingAMessageGivesItsRewardAndRemovesTheRow()
	{
		GameServerStub.InboxEntry coins = null;
		// The setUp lambda runs inside BootToArrival before the boot, so coins is set by the time
		// the test reads it.
		GameServerStub.Player p = BootToWorldMap(player => player.inbox.Add(coins = Mail("soft_currency1", 300, 1)));

		LondonInboxTabDialog inbox = OpenInbox();
		Tap(Row(inbox, coins.id).claimButton);
		EngineHost.Run(1f);

		// A nonzero claimed_at marks the mail as claimed on the server.
		Assert.NotEqual(0, coins.claimed_at);
		Assert.Equal(1000 + 300, p.soft1);
		Assert.Equal(1300, Player.balance.SoftCurrency1);
		Assert.DoesNotContain(ApiHandleService<InboxService>.Instance.InboxDataList, e => e.id == coins.id);
	}

	[Fact]
	public void ADailyRewardWaitingShowsOnTheInboxBadgeFromArrivalUnderItsTitle()
	{
		// Day 1 was collected a day ago, so this login brings the day-2 reward to the inbox before
		// the badge is read.
		GameServerStub.Player p = BootToWorldMap(player => { player.daily_day = 1; player.last_daily_reward = GameServerStub.State.Now - 86400; });
		GameServerStub.InboxEntry reward = Assert.Single(p.inbox);

		Assert.Equal("1", UnityEngine.Object.FindObjectOfType<MessageUIManager>().pendingMessagesText.text);
		InboxUIItem row = Row(OpenInbox(), reward.id);
		Assert.Equal("Daily Reward", row.titleText.text);
		Assert.Equal("Daily reward of day 2", row.detailText.text);
	}

	[Fact]
	public void ClaimAllLeavesSummonsWhichOpenTheRevealWhenClaimedAlone()
	{
		GameServerStub.InboxEntry gems = null, coins = null, hero = null;
		GameServerStub.Player p = BootToWorldMap(player => {
			player.inbox.Add(gems = Mail("hard_currency", 20, 1));
			player.inbox.Add(coins = Mail("soft_currency1", 300, 1));
			player.inbox.Add(Mail("fame", 10, 4));
			player.inbox.Add(hero = Mail("F4-11", 1, 2, 0));
		});
		int characters = p.items.Count(i => i.isCharacter);

		LondonInboxTabDialog inbox = OpenInbox();
		Tap(inbox.claimAllButton);
		EngineHost.Run(1f);

		Assert.Equal(120, p.hard);
		Assert.Equal(1000 + 300 + 200, p.soft1);
		// A friend's fame is fame (soft_currency2), not trophies.
		Assert.Equal(10, p.soft2);
		Assert.Equal(10, Player.balance.SoftCurrency2);
		Assert.Equal(0, p.trophies);
		// Claim all leaves the hero mail unclaimed, and it is the only entry left in the client's
		// list; claiming it alone loads the Gacha scene showing F4-11.
		Assert.Equal(0, hero.claimed_at);
		InboxEntryRO left = Assert.Single(ApiHandleService<InboxService>.Instance.InboxDataList);
		Assert.Equal(hero.id, left.id);

		Tap(Row(inbox, hero.id).claimButton);
		EngineHost.Run(2f);

		Assert.Equal(characters + 1, p.items.Count(i => i.isCharacter));
		Assert.Equal("Gacha", Application.loadedLevelName);
		Assert.Equal("F4-11", Assert.Single(ApiHandleService<GachaService>.Instance.rewardCharacters).characterInfo.id);
	}
	#endregion

	#region Achievements
	static AchievementEntry OpenAchievement(string title)
	{
		CloseDialogs();
		UI.OpenAchievement();
		EngineHost.Run(1f);
		// Closes open dialogs first, and gives null when no entry has that title, which tests use
		// to check that a rank is gone.
		return Open<AchievementsDialog>().list.GetComponentsInChildren<AchievementEntry>().FirstOrDefault(e => e.achievementTitle.text == title);
	}

	[Fact]
	public void TheUserLevelReachedUnlocksAnAchievementWhoseClaimPaysAndShowsTheNextRank()
	{
		GameServerStub.Player p = BootToWorldMap(player => player.exp = 250);
		// 250 exp puts the player at user level 3 in the server's achievement data, which unlocks
		// Rising Star.
		Assert.Equal(3.0, (double)p.achievementData["user_level"]);

		AchievementNotification badge = UnityEngine.Object.FindObjectOfType<AchievementNotification>();
		Assert.Equal("1", badge.notificationText.text);
		AchievementEntry risingStar = OpenAchievement("Rising Star");
		Assert.False(Open<AchievementsDialog>().GetComponentInChildren<GoogleAchievementsFooter>(true).gameObject.activeSelf);
		Assert.True(risingStar.claimButton.interactable);
		Tap(risingStar.claimButton);
		// The badge showed 1 before the claim and is hidden after it.
		Assert.False(badge.notificationBackground.activeSelf);

		Assert.Contains("ach_3_1", p.claimedAchievements);
		// The claim of ach_3_1 pays 10 gems: 100 + 10 = 110.
		Assert.Equal(110, p.hard);
		Assert.Equal(110, Player.balance.HardCurrency);
		Assert.True(risingStar.completeMessageLabel.gameObject.activeSelf);

		AchievementEntry warrior = OpenAchievement("Warrior");
		Assert.False(warrior.claimButton.interactable);
		// Warrior stays locked at 0/1.
		Assert.Equal("0/1", warrior.progressBar.textProgress.text);
	}

	[Fact]
	public void AClaimedRankGivesWayToTheNextOneAfterTheNextStart()
	{
		// One completed level with ach_1_1 already claimed: Warrior is gone from the list and
		// Veteran shows 1/10, not yet claimable.
		BootToWorldMap(player => { player.achievementData["completed_levels"] = 1; player.claimedAchievements.Add("ach_1_1"); });

		Assert.Null(OpenAchievement("Warrior"));
		AchievementEntry veteran = OpenAchievement("Veteran");
		Assert.False(veteran.claimButton.interactable);
		Assert.Equal("1/10", veteran.progressBar.textProgress.text);
	}

	[Fact]
	public void ARankClaimedInAGroupNoLongerInTheContentLeavesTheOthersLoaded()
	{
		// A claimed id whose group is not in the content; Warrior must still load and be
		// claimable.
		BootToWorldMap(player => { player.achievementData["completed_levels"] = 1; player.claimedAchievements.Add("ach_99_1"); });

		Assert.True(OpenAchievement("Warrior").claimButton.interactable);
	}
	#endregion

	#region Special events
	static EventItem OpenEvent(string name)
	{
		UI.ShowSpecialEvents();
		EngineHost.Run(1f);
		// Rows are matched by their shown title; First throws if none has it.
		return Open<LondonSpecialEventsDialog>().list.GetComponentsInChildren<EventItem>().First(e => e.eventTitle.text == name);
	}

	[Fact]
	public void OpeningTheEventsClearsTheBadgeAndAOneLevelEventSetsItsLevel()
	{
		BootToWorldMap();
		Text badge = GameObject.Find("SpecialEventsBadge/badgeCount").GetComponent<Text>();
		// Two events are flagged before the dialog opens, and opening it sets the badge to 0.
		Assert.Equal("2", badge.text);

		EventItem castle = OpenEvent("Castle Siege");
		Assert.Equal("0", badge.text);
		// A one-level event sets the level to play at once and closes the dialog.
		Tap(castle.eventButton);

		Assert.Equal("event_1", ApiHandleService<LevelService>.Instance.playLevelId);
		Assert.Null(Open<LondonSpecialEventsDialog>());
	}

	[Fact]
	public void AnEventOfSeveralLevelsAsksForTheDifficulty()
	{
		BootToWorldMap();

		Tap(OpenEvent("Tower Climb").eventButton);
		LondonDifficultySelectDialog dialog = Open<LondonDifficultySelectDialog>();
		DifficultyUIEntry[] levels = dialog.list.GetComponentsInChildren<DifficultyUIEntry>();
		// Tower Climb lists easy and hard; hard costs 8 stamina, and picking it sets event_1_hard.
		Assert.Equal(new[] { "easy", "hard" }, levels.Select(l => l.difficultyLabel.text));
		Assert.Equal("8", levels[1].staminaCostLabel.text);
		Tap(levels[1].button);

		Assert.Equal("event_1_hard", ApiHandleService<LevelService>.Instance.playLevelId);
	}

	[Fact]
	public void AnUpcomingEventCanBeRemindedOfAndTheReminderIsKept()
	{
		// Tomorrow's event at 21:30, shown two days ahead: the CMS of a server started for this test.
		string tomorrow = DateTime.Now.Date.AddDays(1).ToString("yyyy-MM-dd");
		using (GameServer tomorrowServer = StartWithCms(cms =>
		{
			// Events are shown two days ahead, so tomorrow's event appears as a scheduled row.
			cms["game_config"].AsArray().First(c => c["key"].ToString() == "SPECIAL_EVENTS_VISIBILITY_IN_DAYS_AHEAD")["value"] = 2;
			cms["special_events"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\": \"special_night\", \"level_id\": \"event_1\", \"difficulty\": \"easy\", \"start_date\": \"" + tomorrow + "\", \"start_time\": \"21:30\", \"duration\": 7200, \"all_day\": false, \"everyday\": 0}"));
			cms["special_events_name"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\": \"special_night\", \"en_us\": \"Night Raid\"}"));
		}))
		{
			int uuid = Boot.PlayerWithTutorialDone(tomorrowServer);
			Boot.Start(DataPath, tomorrowServer, uuid);
			DeleteLocalFiles();
			RunUntilScene("WorldMap");
			for (int popUp = 0; popUp < 3; popUp++)
			{
				CloseDialogs();
				EngineHost.Run(2f);
			}

			UI.ShowSpecialEvents();
			EngineHost.Run(1f);
			EventItemSchedule night = Assert.Single(Open<LondonSpecialEventsDialog>().list.GetComponentsInChildren<EventItemSchedule>());
			Assert.Equal("Night Raid", night.eventTitle.text);
			// Start 21:30 plus 7200 seconds gives the shown range 09:30 PM - 11:30 PM.
			Assert.Equal("09:30 PM - 11:30 PM", night.eventStartTime.text);
			Assert.False(night.notifyButton.isOn);
			Tap(night.notifyButton);

			// The reminder is stored in the Notifications file under the event's unique id.
			int id = Singleton<SpecialEventService>.Instance.GetUniqueID(night.specialEvent);
			Assert.True(night.specialEvent.IsNotifyOn);
			Assert.True(Singleton<LocalDataService>.Instance.GetBoolFromFile(id.ToString(), "Notifications"));
			CloseDialogs();
			// Checked again after the dialogs close, so the reminder is kept and not only set
			// while the list is open.
			Assert.True(Singleton<LocalDataService>.Instance.GetBoolFromFile(id.ToString(), "Notifications"));
		}
	}
	#endregion

	#region Offers
	[Fact]
	public void AnOfferShownOnArrivalLeadsToItsPricedShopAndEndsWhenBought()
	{
		GameServerStub.Player p = BootToArrival();
		// The arrival's first pop-up is closed, and three seconds pass before the test looks for
		// the offer dialog.
		CloseDialogs();
		EngineHost.Run(3f);

		LondonBaseOfferDialog offer = Open<LondonBaseOfferDialog>();
		Assert.Equal("Gems offer", offer.title.text);
		// The store is told to pay only once the offer is on screen; the offer's Yes leads to the
		// gems_large row at the offer's 900 gems.
		StorePays();
		Tap(offer.yesButton);
		IAPItem row = Open<LondonIAPDialog>().list.GetComponentsInChildren<IAPItem>().First(i => i.Product.product_id == "gems_large");
		Assert.Equal("900", row.productCurrencyPromo.text);
		Tap(row.buyButton);

		Assert.Equal(100 + 900, p.hard);
		Assert.Contains("offer_gems_large", p.claimedOffers);
		Assert.True(Singleton<BaseOfferService>.Instance.IsOfferClaimed("offer_gems_large"));
		// The offer is claimed on the server and in the client, and no further offer follows.
		Assert.Null(Singleton<BaseOfferService>.Instance.GetNextOffer());
	}
	#endregion

	#region Promotions
	[Fact]
	public void ACarrierPromotionIsClaimedAtLoadAndAnnouncedOnce()
	{
		// The variable is process-wide, so it is set before BootToArrival and cleared in finally
		// even when an assertion fails.
		Environment.SetEnvironmentVariable("CELLULAR_OPERATOR", "ais");
		try
		{
			GameServerStub.Player p = BootToArrival();
			CloseDialogs();
			EngineHost.Run(2f);

			// The ais promotion gives 30 gems, 100 + 30 = 130, recorded as a claimed offer named
			// promotion:ais_gems.
			Assert.Equal(130, p.hard);
			Assert.Contains("promotion:ais_gems", p.claimedOffers);
			LondonRibbonDialog gift = Open<LondonRibbonDialog>();
			Assert.Equal("As ais customer, the free special promo item,\n[30 Gems], is now in your inventory!", gift.content.text);
			Tap(gift.yesButton);
			// Once the gift dialog is closed no reward is pending, so it is not announced again.
			Assert.False(ApiHandleService<PromoService>.Instance.HasPendingRewards);
		}
		finally
		{
			Environment.SetEnvironmentVariable("CELLULAR_OPERATOR", null);
		}
	}

	[Fact]
	public void APromoCodeGivesItsRewardOnceAndIsRefusedAfter()
	{
		// Starts with 10 gems; the code welcome gives 50, so 60 after the first attempt and still
		// 60 after the refused second one.
		GameServerStub.Player p = BootToWorldMap(player => player.hard = 10);
		Text notice = Singleton<InGameNotificationManager>.Instance.GetComponentInChildren<Text>(true);

		for (int attempt = 0; attempt < 2; attempt++)
		{
			LondonAISPromoCodeDialog dialog = LondonAISPromoCodeDialog.Init(Utilities.GetDS(), "");
			dialog.Show();
			EngineHost.Run(1f);
			Assert.True(EngineHost.Type(dialog.codeInput.gameObject, "welcome"));
			Tap(dialog.yesButton);
			Assert.Equal(60, p.hard);
			if (attempt == 0)
			{
				Assert.Equal("Promo code accepted! Your reward has been added.", notice.text);
				// The first attempt closes the dialog; the second leaves it open with the refusal
				// notice.
				Assert.Null(Open<LondonAISPromoCodeDialog>());
			}
		}
		Assert.Equal("This promo code cannot be used", notice.text);
		Assert.NotNull(Open<LondonAISPromoCodeDialog>());

		CloseDialogs();
		// The 60 gems then pay a 30-gem summon: 60 - 30 = 30.
		Tap(ConfirmSummon("gacha_char_normal", false).confirmButton.GetComponent<Button>());
		EngineHost.Run(2f);
		Assert.Equal("Gacha", Application.loadedLevelName);
		Assert.Equal(30, p.hard);
	}

	[Fact]
	public void APromoCodeSentWithoutAConnectionCanBeSentAgain()
	{
		BootToWorldMap();
		LondonAISPromoCodeDialog dialog = LondonAISPromoCodeDialog.Init(Utilities.GetDS(), "");
		dialog.Show();
		EngineHost.Run(1f);
		Assert.True(EngineHost.Type(dialog.codeInput.gameObject, "welcome"));
		// The server stops after the code is typed and before it is sent.
		server.Dispose();
		Tap(dialog.yesButton);
		EngineHost.Run(2f);

		// After the failed send the Yes button is interactable again, so the code can be sent once
		// more.
		Assert.True(dialog.yesButton.interactable);
	}
	#endregion

	#region Daily reward
	[Fact]
	public void ASecondDayInARowBringsTheSecondRewardToTheInboxAndShowsTheCalendar()
	{
		// Day 1 was collected a day ago: this login moves the streak to day 2, puts a reward of
		// 300 in the inbox and opens the calendar.
		GameServerStub.Player p = BootToArrival(player => { player.daily_day = 1; player.last_daily_reward = GameServerStub.State.Now - 86400; });

		Assert.Equal(2, p.daily_day);
		GameServerStub.InboxEntry reward = Assert.Single(p.inbox, e => e.message == "DAILY_REWARD");
		Assert.Equal(300, reward.qty);
		Assert.Equal(1, p.total_login_days);
		LondonDailyRewardDialog dialog = Open<LondonDailyRewardDialog>();
		Assert.Equal("Attend 5 more days for big reward!", dialog.consecutiveCountText.text);
	}

	[Fact]
	public void TheRewardOfTheDayComesOnceAndTheCalendarStaysClosed()
	{
		// Day 3 already collected today: no new reward comes, and three more seconds later the
		// calendar has not opened.
		GameServerStub.Player p = BootToArrival(player => { player.daily_day = 3; player.last_daily_reward = GameServerStub.State.Now; });

		Assert.Equal(3, p.daily_day);
		Assert.DoesNotContain(p.inbox, e => e.message == "DAILY_REWARD");
		EngineHost.Run(3f);
		Assert.Null(Open<LondonDailyRewardDialog>());
	}
	#endregion

	#region Stamina
	static LondonStaminaDialog OpenStaminaRefill()
	{
		UI.ShowStaminaRefillOnWorldMap();
		EngineHost.Run(1f);
		return Open<LondonStaminaDialog>();
	}

	[Fact]
	public void RefillingStaminaPaysGemsAndFillsTheBar()
	{
		// Two stamina counted from now, so the bar is not full.
		GameServerStub.Player p = BootToWorldMap(player => { player.stamina = 2; player.stamina_timestamp = GameServerStub.State.Now; });

		LondonStaminaDialog dialog = OpenStaminaRefill();
		Tap(dialog.buttonsContainer.GetComponentInChildren<ImageDialogButton>().button);
		EngineHost.Run(1f);

		// The refill costs 10 gems, 100 - 10 = 90, and the server's current stamina equals its
		// maximum.
		Assert.Equal(90, p.hard);
		Assert.Equal(server.State.MaxStamina(p), server.State.CurrentStamina(p));
		Assert.True(Player.user.IsStaminaFull);
		Assert.Equal(90, Player.balance.HardCurrency);
		Assert.Equal("Refill Complete", Open<LondonRibbonYesDialog>().title.text);
	}

	[Fact]
	public void RefillingWithoutTheGemsOffersTheShop()
	{
		// With 5 gems the refill cannot be paid: gems stay at 5 and the game offers the shop.
		GameServerStub.Player p = BootToWorldMap(player => { player.stamina = 2; player.stamina_timestamp = GameServerStub.State.Now; player.hard = 5; });

		Tap(OpenStaminaRefill().buttonsContainer.GetComponentInChildren<ImageDialogButton>().button);
		Assert.Equal(5, p.hard);
		Assert.Equal("You don't have enough gems. Do you want to buy some?", Open<LondonRibbonDialog>().content.text);
	}

	[Fact]
	public void AFullBarIsNotRefilled()
	{
		BootToWorldMap();

		// A full bar opens no refill dialog, only a notice.
		Assert.Null(OpenStaminaRefill());
		Assert.Equal("Your energy is already full!", Open<LondonRibbonYesDialog>().content.text);
	}
	#endregion

	#region Rate us
	[Fact]
	public void ThePlayerPastTheRateUsLevelIsAskedOnceAndLaterComesBackDaysAfter()
	{
		BootToArrival(player => {
			// Levels 1-1 to 1-3 played, past the level at which the game asks for a rating.
			foreach (string level in new[] { "1-1", "1-2", "1-3" }) player.playedLevels[level] = GameServerStub.State.PlayedLevel(level, 100, 1);
		});

		LondonRateUsDialog dialog = Open<LondonRateUsDialog>();
		Assert.Equal("Rate your experience!", dialog.title.text);
		// Later closes the dialog without marking it as shown.
		Tap(dialog.laterButton);

		Assert.Null(Open<LondonRateUsDialog>());
		Assert.False(ApiHandleService<PlayerService>.Instance.RateUsDailogShown);
		// The next ask is stored as the login-day count plus the configured interval; with 1 day
		// and an interval of 3, the file would hold "4".
		int days = Mathf.FloorToInt(Player.stat.total_login_days) + GameConfig.Instance.RateUsDialogShowDaysInterval;
		Assert.Equal(days.ToString(), Singleton<LocalDataService>.Instance.GetStringFromFile("RateUsDialogShowDay", "RateUsDialog"));
		Assert.False(ApiHandleService<PlayerService>.Instance.ShouldShowRateUsDialog());
	}
	#endregion
}
