/*
 * Boots a player to the world map against GameServerStub, taps through the hero, team, equipment,
 * sell, upgrade and evolve dialogs, and then checks both sides. One side is the player's record in
 * server.State (items, slots, currencies, capacities); the other is the client's services
 * (PlayerService, InventoryService, TeamService). The "Engine" collection makes xUnit run these
 * tests one at a time, together with the other class in that collection. Each test gets its own
 * server from the constructor and may edit the player before the client loads it through
 * BootToWorldMap's setUp. Dispose resets the engine host and disposes the server, so nothing
 * carries over between tests. Taps that reach the server are followed by EngineHost.Run so the
 * exchange can finish before the asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TouchScreen;

// Heroes, team, equipment, sell, lock, capacity, equip, abilities, upgrade and evolve, driven
// through the world map's buttons and the dialogs' own controls against the stand-in server.
[Collection("Engine")]
public class InventoryTests : IDisposable
{
	/// <summary>
	/// The game data folder handed to Boot.Start on every boot.
	/// </summary>
	static readonly string DataPath = TestData.Folder;

	/// <summary>
	/// xUnit builds a new instance of the class for each test, so every test gets a server of its
	/// own, which Dispose disposes.
	/// </summary>
	readonly GameServer server;
	/// <summary>
	/// The booted player's record on the server, set by BootToWorldMap and null before it. Tests
	/// change it before boot and read it after taps to see what the client sent.
	/// </summary>
	GameServerStub.Player onServer;

	public InventoryTests()
	{
		server = TestData.NewStart();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	#region Helpers
	/// <summary>
	/// setUp runs on the server record before Boot.Start, so the client sees its changes from its
	/// first load. The boot then runs until the WorldMap scene and two more engine seconds, and the
	/// final assert fails the test if the game ended up in any other scene.
	/// </summary>
	void BootToWorldMap(Action<GameServerStub.Player> setUp = null)
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		onServer = server.State.Players[uuid];
		if (setUp != null) setUp(onServer);
		Boot.Start(DataPath, server, uuid);
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}

	GameServerStub.Item AddItem(string cms, bool character)
	{
		return server.State.AddItem(onServer, cms, character);
	}

	/// <summary>
	/// FindObjectOfType only returns active objects, so a dialog that exists but is hidden counts
	/// as not shown. If several are shown, the one returned is not chosen by this helper.
	/// </summary>
	static T Shown<T>() where T : Component
	{
		T found = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(found != null, typeof(T).Name + " is not shown");
		return found;
	}

	/// <summary>
	/// Read anew on each use, so it reflects whatever PlayerService holds after the latest server
	/// answer.
	/// </summary>
	static PlayerRO Player { get { return ApiHandleService<PlayerService>.Instance.player; } }

	/// <summary>
	/// Casts the client's item for the iuid. A missing item comes back as null, and an item of
	/// another kind throws InvalidCastException.
	/// </summary>
	static T Item<T>(string iuid) where T : PlayerItemRO
	{
		return (T)CSharpSingleton<InventoryService>.Instance.GetItem(iuid);
	}

	static InventoryEntryButton Card(BaseInventoryDialog dialog, string iuid)
	{
		// Skips empty cards (no item, or an item without its inner item) and matches on the IUID.
		InventoryEntryButton card = dialog.InventoryItemGrid.ItemButtons.FirstOrDefault(b => b.Item != null && b.Item.item != null && b.Item.item.IUID == iuid);
		Assert.True(card != null, "no card of " + iuid);
		return card;
	}

	// Taps a card of the inventory, then the context menu's button that the pick names.
	static void ContextMenu(BaseInventoryDialog dialog, string iuid, Func<InventoryButtonContextMenu, Button> pick)
	{
		Tap(Card(dialog, iuid));
		Tap(pick(Shown<InventoryButtonContextMenu>()));
	}

	/// <summary>
	/// Goes through the UIManager's characters button and the hero card's info button, then returns
	/// the hero dialog that opens.
	/// </summary>
	LondonCharacterDialog OpenHero(string iuid)
	{
		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		ContextMenu(Shown<LondonCharacterInventoryDialog>(), iuid, m => m.infoButton);
		return Shown<LondonCharacterDialog>();
	}

	static LondonEquipmentInventoryDialog OpenEquipmentInventory()
	{
		// The equipment inventory is reached through the world map object named EquipmentButton,
		// not through UIManager.
		Tap(GameObject.Find("EquipmentButton").GetComponent<Button>());
		return Shown<LondonEquipmentInventoryDialog>();
	}

	// The yes button of the ribbon dialog on top (a confirmation).
	static void Confirm()
	{
		// Takes the last ribbon dialog found. The one engine second after the tap gives the
		// confirmed request time to reach the server and be answered.
		LondonRibbonDialog ribbon = UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>().Last();
		Tap(ribbon.yesButton);
		EngineHost.Run(1f);
	}

	static string Leader(JsonNode teamMember) { return (string)teamMember["iuid"]; }

	// In the hero's ability slot, the first ability offered, taken and paid for.
	static void TakeTheFirstAbility(LondonCharacterDialog hero, int slot)
	{
		// Dialog ability slot i maps to server abilitySlots[i + 1]. For example, slot 1 here
		// becomes knight.abilitySlots[2] in the armor test.
		Tap(hero.abilityContainer.abilitySlots[slot].button);
		LondonSelectAbilityDialog select = Shown<LondonSelectAbilityDialog>();
		// Row 0 is taken. The one-ability test shows that a list can also end with an empty row,
		// which offers no change.
		Tap(select.dialogController.abilityList.abilityList.GetComponentsInChildren<AbilityEntryView>()[0].abilityButton);
		Tap(select.dialogController.buttonController.changeAbilityButton);
		// The yes of the confirmation is what sends the change; callers assert its 20-coin price.
		Confirm();
	}
	#endregion

	#region Heroes and team
	[Fact]
	public void HeroSetAsLeaderFromTheInventory()
	{
		BootToWorldMap();
		// The mage is checked not to be the leader beforehand, so the asserts below can only pass
		// if the tap changed the leader.
		GameServerStub.Item mage = onServer.items.First(i => i.cms == "F2-11");
		Assert.NotEqual(mage.iuid, onServer.leader);

		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		ContextMenu(Shown<LondonCharacterInventoryDialog>(), mage.iuid, m => m.setLeaderButton);
		EngineHost.Run(1f);

		// The server's leader proves the request went out; the client's user.leader proves its
		// answer was applied.
		Assert.Equal(mage.iuid, onServer.leader);
		Assert.Equal(mage.iuid, Player.user.leader);
	}

	[Fact]
	public void HeroAssignedToAFullTeamReplacesTheTappedMemberAndIsSavedOnClose()
	{
		// setUp gives the player an extra F4-11 hero, which is not in the team, so using it has to
		// displace a member.
		BootToWorldMap(p => server.State.AddItem(p, "F4-11", true));
		GameServerStub.Item newcomer = onServer.items.First(i => i.cms == "F4-11");
		// The iuid at position 1 of team 0, read before the change so it can be shown gone
		// afterwards.
		string replaced = onServer.teams[0]["characters"].AsArray().First(m => (int)m["position"] == 1)["iuid"].ToString();

		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		LondonCharacterInventoryDialog dialog = Shown<LondonCharacterInventoryDialog>();
		ContextMenu(dialog, newcomer.iuid, m => m.useButton);
		// After the context menu's use button, the team button at scroll index 1 picks the member
		// to replace, matching the position read above.
		Tap(dialog.team.CharacterButtons.First(b => b.ScrollIndex == 1));
		// The server's team is only checked after the dialog is closed, which is when the test
		// name says the team is saved.
		Tap(dialog.closeButton);
		EngineHost.Run(1f);

		JsonArray members = onServer.teams[0]["characters"].AsArray();
		Assert.Equal(newcomer.iuid, members.First(m => (int)m["position"] == 1)["iuid"].ToString());
		Assert.DoesNotContain(members, m => m["iuid"].ToString() == replaced);
		// Team membership is also checked on the client's TeamService, not just on the server.
		Assert.True(CSharpSingleton<TeamService>.Instance.IsInTeam(0, newcomer.iuid));
	}

	[Fact]
	public void HeroInfoShowsTheHeroAndItsLockGoesToTheServer()
	{
		BootToWorldMap();
		GameServerStub.Item knight = onServer.items.First(i => i.cms == "F1-11");

		LondonCharacterDialog dialog = OpenHero(knight.iuid);
		// Name, level text and slot count come from the boot data of F1-11 at level 1.
		Assert.Equal("Knight", dialog.heroName.text);
		Assert.Equal("Level 1 / 10", dialog.level.text);
		Assert.Equal(3, dialog.equipmentContainer.equipmentSlots.Count);
		Tap(dialog.lockItemController.lockButton);
		EngineHost.Run(1f);

		// The lock has to show in three places: the server item, the client item's lockState, and
		// the dialog's label.
		Assert.True(knight.locked);
		Assert.Equal(PlayerItemRO.LockType.Locked, Item<PlayerCharacterRO>(knight.iuid).lockState);
		Assert.Equal("Locked", dialog.lockItemController.lockText.text);
	}
	[Fact]
	public void SortingByLevelAndTurningTheDirection()
	{
		BootToWorldMap(p =>
		{
			// Levels go to the heroes in the server's item order. levels[n++] throws if the player
			// has more than three heroes.
			int[] levels = { 3, 1, 2 };
			int n = 0;
			foreach (GameServerStub.Item c in p.items.Where(i => i.isCharacter)) c.level = levels[n++];
		});
		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		LondonCharacterInventoryDialog dialog = Shown<LondonCharacterInventoryDialog>();
		Button sort = dialog.sorting.GetComponentsInChildren<Button>().First(b => b.name == "sortButton");
		// The sort button cycles its types. It is tapped until the label reads Level, ten taps at
		// most, so the starting type doesn't matter; if Level is never reached, the asserts below
		// fail.
		for (int i = 0; i < 10 && dialog.sorting.sortingTypeText.text != "Level"; i++) Tap(sort);
		Func<int[]> levelsShown = () => dialog.InventoryCharacterGrid.SelectableItems.Select(s => s.item.Level).ToArray();

		// Level sort starts descending (3, 2, 1), and one tap on the direction button turns it to
		// ascending (1, 2, 3).
		Assert.Equal(new[] { 3, 2, 1 }, levelsShown());
		Tap(dialog.sorting.GetComponentsInChildren<Button>().First(b => b.name == "directionButton"));
		Assert.Equal(new[] { 1, 2, 3 }, levelsShown());
	}

	[Fact]
	public void CoopTeamSelectionShowsTheCurrentTeam()
	{
		BootToWorldMap();
		// The level id is set before the dialog is built by hand, and the last assert compares the
		// shown name with GetPlayingLevel for that id.
		ApiHandleService<LevelService>.Instance.playLevelId = "1-1";
		LondonSelectTeamDialog dialog = LondonSelectTeamDialog.Init(Utilities.GetDS());
		dialog.SetDialogMode(LondonSelectTeamDialog.DialogMode.Host);
		dialog.Show();
		EngineHost.Run(1f);

		// Team 0's iuids ordered by position must match the dialog's character buttons in the same
		// order.
		string[] team = onServer.teams[0]["characters"].AsArray().OrderBy(m => (int)m["position"]).Select(m => m["iuid"].ToString()).ToArray();
		Assert.Equal(team, dialog.teams.CharacterButtons.Select(b => b.Item.item.IUID).ToArray());
		Assert.Equal(ApiHandleService<LevelService>.Instance.GetPlayingLevel().LevelName, dialog.levelName.text);
	}
	#endregion

	#region Equipment, sell, capacity
	[Fact]
	public void EquipmentTabsListTheirItemTypes()
	{
		BootToWorldMap();
		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		// The ids are sorted, so the asserts don't depend on the grid's order.
		Func<string[]> listed = () => dialog.InventoryEquipmentGrid.SelectableItems.Select(s => s.item.itemInfo.id).OrderBy(id => id).ToArray();

		// The default tab shows the armor and the weapon; the material and rune tabs each show
		// their single item.
		Assert.Equal(new[] { "A1-11", "W1-11" }, listed());
		Tap(dialog.tabButtons.First(t => t.itemType == EquipmentInfoVO.ItemType.Material).tabButton);
		Assert.Equal(new[] { "M1-11" }, listed());
		Tap(dialog.tabButtons.First(t => t.itemType == EquipmentInfoVO.ItemType.Rune).tabButton);
		Assert.Equal(new[] { "R1-11" }, listed());
	}

	[Fact]
	public void SellingAnItemRemovesItAndPaysItsPrice()
	{
		BootToWorldMap();
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		int coins = onServer.soft1;
		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		// The sell button switches the dialog to sell mode, so the card tap that follows selects
		// the card instead of opening its menu.
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "sellButton"));
		Tap(Card(dialog, sword.iuid));
		// The price of W1-11 as the client shows it, and the amount the balances must rise by
		// below.
		Assert.Equal("30", dialog.sellController.sellValueText.text);
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "confirmSellButton"));
		EngineHost.Run(1f);

		// The sale has to show on the server (amount 0, coins up by 30), in the client inventory
		// (the item gone) and in the client balance.
		Assert.Equal(0, sword.amount);
		Assert.Equal(coins + 30, onServer.soft1);
		Assert.Null(CSharpSingleton<InventoryService>.Instance.GetItem(sword.iuid));
		Assert.Equal(coins + 30, Player.balance.SoftCurrency1);
	}

	[Fact]
	public void ASaleTheServerRefusesKeepsTheSelection()
	{
		BootToWorldMap();
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		int coins = onServer.soft1;
		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "sellButton"));
		Tap(Card(dialog, sword.iuid));
		// The sword is locked on the server only after the card was selected, so the client still
		// sends the sale and the asserts expect the server to refuse it.
		sword.locked = true;
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "confirmSellButton"));
		EngineHost.Run(1f);

		Assert.Equal(1, sword.amount);
		Assert.Equal(coins, onServer.soft1);
		// After the refusal the dialog stays in sell mode with its one selection, and the client
		// still has the item.
		Assert.True(dialog.IsSelling);
		Assert.Single(dialog.InventoryEquipmentGrid.SelectedItems);
		Assert.NotNull(Item<PlayerEquipmentRO>(sword.iuid));
	}

	[Fact]
	public void SellModeRefusesLockedWornAndTeamItems()
	{
		BootToWorldMap(p =>
		{
			// setUp makes the sword locked and puts the armor into the knight's equipSlots[2], so
			// it is worn.
			p.items.First(i => i.cms == "W1-11").locked = true;
			GameServerStub.Item armor = p.items.First(i => i.cms == "A1-11");
			p.items.First(i => i.cms == "F1-11").equipSlots[2] = armor.iuid;
		});
		PlayerRO player = Player;

		// Locked sword and worn armor are refused, while the free rune is allowed. The hero check
		// goes through InventoryFilter and uses the client's first hero.
		Assert.False(LondonEquipmentInventoryDialog.IsSellSelectionAllow(player.equipments.Find(e => e.itemInfo.id == "W1-11")));
		Assert.False(LondonEquipmentInventoryDialog.IsSellSelectionAllow(player.equipments.Find(e => e.itemInfo.id == "A1-11")));
		Assert.True(LondonEquipmentInventoryDialog.IsSellSelectionAllow(player.equipments.Find(e => e.itemInfo.id == "R1-11")));
		Assert.False(LanmeTra.Inventory.Filter.InventoryFilter.IsSellSelectionAllow(player.characters[0]));

		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "sellButton"));
		// In sell mode, the locked sword's card button is disabled, and entering the mode selects
		// nothing.
		Assert.False(Card(dialog, onServer.items.First(i => i.cms == "W1-11").iuid).button.enabled);
		Assert.Empty(dialog.InventoryEquipmentGrid.SelectedItems);
	}

	[Fact]
	public void SellingPartOfAStackAsksTheAmount()
	{
		BootToWorldMap();
		GameServerStub.Item stack = onServer.items.First(i => i.cms == "M1-11");
		// The material stack starts at 2, so selling some of it opens the amount dialog.
		Assert.Equal(2, stack.amount);
		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		Tap(dialog.tabButtons.First(t => t.itemType == EquipmentInfoVO.ItemType.Material).tabButton);
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "sellButton"));
		Tap(Card(dialog, stack.iuid));
		LondonSelectAmountDialog amount = Shown<LondonSelectAmountDialog>();
		// After one plus tap the chosen amount has to be 1, as the remaining amount of 1 on both
		// sides below shows.
		Tap(amount.amountController.plusButton);
		Tap(amount.yesButton);
		Tap(dialog.sellController.GetComponentsInChildren<Button>().First(b => b.name == "confirmSellButton"));
		EngineHost.Run(1f);

		Assert.Equal(1, stack.amount);
		Assert.Equal(1, Item<PlayerEquipmentRO>(stack.iuid).Amount);
	}

	[Fact]
	public void AnEmptySlotsAbilityCostsCoinsAndASoldHerosArmorGoesWithIt()
	{
		// setUp adds another F1-11 knight and puts the armor in slot 2 of the knight it adds.
		BootToWorldMap(p => server.State.AddItem(p, "F1-11", true).equipSlots[2] = p.items.First(i => i.cms == "A1-11").iuid);
		GameServerStub.Item knight = onServer.items.Last(i => i.cms == "F1-11");
		GameServerStub.Item armor = onServer.items.First(i => i.cms == "A1-11");
		int coins = onServer.soft1;

		LondonCharacterDialog hero = OpenHero(knight.iuid);
		// Dialog slot 1 is server slot 2. The armor's Guard fills the empty slot, stored as
		// [ability id, iuid of the item that grants it], and costs 20 coins.
		TakeTheFirstAbility(hero, 1);
		Assert.Equal(new[] { "abl_guard", armor.iuid }, knight.abilitySlots[2]);
		Assert.Equal(coins - 20, onServer.soft1);

		Tap(Shown<LondonCharacterDialog>().closeButton);
		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		LondonCharacterInventoryDialog inventory = Shown<LondonCharacterInventoryDialog>();
		Tap(inventory.sellController.GetComponentsInChildren<Button>().First(b => b.name == "sellButton"));
		Tap(Card(inventory, knight.iuid));
		Tap(inventory.sellController.GetComponentsInChildren<Button>().First(b => b.name == "confirmSellButton"));
		EngineHost.Run(1f);

		// Selling the knight takes its worn armor along: it is gone from the server items, from a
		// fresh login reply, and from the client inventory.
		Assert.DoesNotContain(armor, onServer.items);
		Assert.DoesNotContain(server.State.Login(onServer)["equipments"].AsArray(), e => (string)e["iuid"] == armor.iuid);
		Assert.Null(CSharpSingleton<InventoryService>.Instance.GetItem(armor.iuid));
	}

	[Fact]
	public void ExpandingTheInventoryCostsGemsAndRaisesTheCapacity()
	{
		BootToWorldMap();
		// Gems and capacity are read before expanding, for the deltas asserted below.
		int gems = onServer.hard, capacity = onServer.equipment_capacity;
		LondonEquipmentInventoryDialog dialog = OpenEquipmentInventory();
		EquipmentCapacityController counter = dialog.GetComponentInChildren<EquipmentCapacityController>();
		Tap(counter.expandButton);
		Confirm();

		// One expansion costs 10 gems and adds 5 slots. The 4 in the counter is the number of
		// equipment entries the tabs list (A1-11, W1-11, M1-11, R1-11), so the two-piece material
		// stack counts once.
		Assert.Equal(capacity + 5, onServer.equipment_capacity);
		Assert.Equal(gems - 10, onServer.hard);
		Assert.Equal("4/" + (capacity + 5), counter.valueText.text);
	}

	[Fact]
	public void ExpandingWithoutEnoughGemsSendsNothing()
	{
		// 5 gems is below the 10-gem price of an expansion.
		BootToWorldMap(p => p.hard = 5);
		int capacity = onServer.character_capacity;
		Tap(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().charactersButton);
		Tap(Shown<LondonCharacterInventoryDialog>().GetComponentInChildren<InventoryCapacityController>().expandButton);
		Confirm();

		// Capacity and gems are unchanged on the server, and a ribbon dialog whose text mentions
		// gems is shown instead.
		Assert.Equal(capacity, onServer.character_capacity);
		Assert.Equal(5, onServer.hard);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.content != null && d.content.text.Contains("gems"));
	}
	#endregion

	#region Equip, abilities
	[Fact]
	public void EquipThenUnequipASword()
	{
		BootToWorldMap();
		GameServerStub.Item mage = onServer.items.First(i => i.cms == "F2-11");
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		int coins = onServer.soft1;

		LondonCharacterDialog hero = OpenHero(mage.iuid);
		// Dialog equipment slot 0 is server equipSlots[1], and dialog slot 1 is equipSlots[2].
		Tap(hero.equipmentContainer.equipmentSlots[0].button);
		LondonSelectEquipmentsDialog select = Shown<LondonSelectEquipmentsDialog>();
		Tap(Card(select, sword.iuid));
		Tap(select.changeEquipmentButton.changeEquipmentButton);
		Confirm();
		// Equipping the sword opens a dialog offering its ability, and its yes puts Slash into the
		// slot.
		Tap(Shown<LondonSelectAbilityForEquipmentDialog>().yesButton);
		EngineHost.Run(1f);

		Assert.Equal(sword.iuid, mage.equipSlots[1]);
		// Server ability entries are [ability id, iuid of the item that grants it], here the
		// sword.
		Assert.Equal(new[] { "abl_slash", sword.iuid }, mage.abilitySlots[1]);
		// The hero dialog is looked up again, not reused from the variable.
		hero = Shown<LondonCharacterDialog>();
		Assert.Equal("Slash", hero.abilityContainer.abilitySlots[0].textSlot.text);

		Tap(hero.equipmentContainer.equipmentSlots[0].button);
		Tap(Shown<LondonSelectEquipmentsDialog>().removeItemButton);
		Confirm();
		EngineHost.Run(1f);

		Assert.Null(mage.equipSlots[1]);
		// The coins spent by the equip and the unequip together come to 100.
		Assert.Equal(coins - 100, onServer.soft1);
		// Once the sword is off, the first ability slot's text object is hidden.
		Assert.False(Shown<LondonCharacterDialog>().abilityContainer.abilitySlots[0].textSlot.gameObject.activeSelf);
	}

	[Fact]
	public void ArmorOnAHeroWithoutAPassiveFillsItsEmptySlot()
	{
		BootToWorldMap();
		GameServerStub.Item mage = onServer.items.First(i => i.cms == "F2-11");
		GameServerStub.Item armor = onServer.items.First(i => i.cms == "A1-11");

		LondonCharacterDialog hero = OpenHero(mage.iuid);
		// Before the armor goes on, the mage's second ability slot is empty (its text hidden).
		Assert.False(hero.abilityContainer.abilitySlots[1].textSlot.gameObject.activeSelf);
		Tap(hero.equipmentContainer.equipmentSlots[1].button);
		LondonSelectEquipmentsDialog select = Shown<LondonSelectEquipmentsDialog>();
		Tap(Card(select, armor.iuid));
		Tap(select.changeEquipmentButton.changeEquipmentButton);
		Confirm();
		EngineHost.Run(1f);

		// Armor on a hero without a passive fills the empty slot with Guard, and no ability dialog
		// comes in between.
		Assert.Equal(armor.iuid, mage.equipSlots[2]);
		Assert.Equal(new[] { "abl_guard", armor.iuid }, mage.abilitySlots[2]);
		Assert.Equal("Guard", Shown<LondonCharacterDialog>().abilityContainer.abilitySlots[1].textSlot.text);
	}

	[Fact]
	public void TheEquipChoiceComesBackFromAnItemsInfo()
	{
		BootToWorldMap();
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		LondonCharacterDialog hero = OpenHero(onServer.items.First(i => i.cms == "F2-11").iuid);
		Tap(hero.equipmentContainer.equipmentSlots[0].button);
		LondonSelectEquipmentsDialog select = Shown<LondonSelectEquipmentsDialog>();
		Tap(Card(select, sword.iuid));
		// Opens the selected sword's info from the select dialog's info block.
		Tap(select.infoBlockController.GetComponent<SelectEquipmentDialog.EquipmentInfoBlockView>().infoButton);
		Assert.Equal("Iron Sword", Shown<LondonEquipmentDialog>().infoController.nameText.text);
		// Back is called on the dialog directly, not through a button tap.
		Shown<LondonEquipmentDialog>().Back();
		EngineHost.Run(1f);

		// Coming back shows the same select dialog instance, with the sword's card still in it.
		Assert.Same(select, Shown<LondonSelectEquipmentsDialog>());
		Assert.NotNull(Card(select, sword.iuid));
	}

	[Fact]
	public void UnequipWithoutEnoughCoinsSendsNothing()
	{
		BootToWorldMap(p =>
		{
			// 50 coins is below the 100 that the equip-and-unequip test spends.
			p.soft1 = 50;
			p.items.First(i => i.cms == "F2-11").equipSlots[1] = p.items.First(i => i.cms == "W1-11").iuid;
		});
		GameServerStub.Item mage = onServer.items.First(i => i.cms == "F2-11");

		LondonCharacterDialog hero = OpenHero(mage.iuid);
		Tap(hero.equipmentContainer.equipmentSlots[0].button);
		// No Confirm follows: with too few coins the tap is expected to show a coins message and
		// send nothing.
		Tap(Shown<LondonSelectEquipmentsDialog>().removeItemButton);

		// The sword is still worn on the server, the coins are unchanged, and a ribbon mentioning
		// coins is shown.
		Assert.NotNull(mage.equipSlots[1]);
		Assert.Equal(50, onServer.soft1);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.content != null && d.content.text.Contains("coins"));
	}

	[Fact]
	public void ChangingASlotsAbilityCostsCoins()
	{
		// The mage's slot holds its own Heal; the sword it wears offers Slash.
		BootToWorldMap(p => p.items.First(i => i.cms == "F2-11").equipSlots[1] = p.items.First(i => i.cms == "W1-11").iuid);
		GameServerStub.Item mage = onServer.items.First(i => i.cms == "F2-11");
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		int coins = onServer.soft1;

		LondonCharacterDialog hero = OpenHero(mage.iuid);
		// Dialog slot 0 is server slot 1, where the mage's Heal is replaced by the first ability
		// offered.
		TakeTheFirstAbility(hero, 0);
		EngineHost.Run(1f);

		// The slot now holds Slash granted by the sword, for 20 coins, and the dialog shows its
		// name.
		Assert.Equal(new[] { "abl_slash", sword.iuid }, mage.abilitySlots[1]);
		Assert.Equal(coins - 20, onServer.soft1);
		Assert.Equal("Slash", Shown<LondonCharacterDialog>().abilityContainer.abilitySlots[0].textSlot.text);
	}

	[Fact]
	public void TheEmptyRowOfAOneAbilityListOffersNoChange()
	{
		BootToWorldMap();
		LondonCharacterDialog hero = OpenHero(onServer.items.First(i => i.cms == "F2-11").iuid);
		Tap(hero.abilityContainer.abilitySlots[0].button);
		LondonSelectAbilityDialog select = Shown<LondonSelectAbilityDialog>();
		AbilityEntryView[] rows = select.dialogController.abilityList.abilityList.GetComponentsInChildren<AbilityEntryView>();
		// The mage's first slot lists two rows: one ability and one empty row.
		Assert.Equal(2, rows.Length);

		Tap(rows[1].abilityButton);
		// Picking the empty row shows the empty sprite in the info block and leaves the change
		// button disabled.
		Assert.Equal(SpriteManager.Instance.EmptySprite, select.dialogController.abilityInfoBlock.GetComponentInChildren<AbilityEntryView>().abilityIcon.sprite);
		Assert.False(select.dialogController.buttonController.changeAbilityButton.interactable);
	}
	#endregion

	#region Upgrade, evolve
	[Fact]
	public void UpgradingAHeroConsumesTheMaterialHero()
	{
		// A player past the upgrade lesson: the dialog leaves the material cards as they are.
		BootToWorldMap(p => server.State.AddItem(p, "F4-11", true));
		GameServerStub.Item knight = onServer.items.First(i => i.cms == "F1-11");
		GameServerStub.Item material = onServer.items.First(i => i.cms == "F4-11");
		int coins = onServer.soft1;

		LondonCharacterDialog hero = OpenHero(knight.iuid);
		Tap(hero.upgradeButton);
		LondonUpgradeCharacterDialog upgrade = Shown<LondonUpgradeCharacterDialog>();
		// Exactly one card in the material list is enabled: the F4-11 that setUp added.
		Assert.Single(upgrade.scroller.content.GetComponentsInChildren<CharacterButton>(), b => b.button.enabled);
		Tap(upgrade.scroller.content.GetComponentsInChildren<CharacterButton>().First(b => b.Item.item.IUID == material.iuid));
		// One material chosen, shown against the count of 10.
		Assert.Equal("1/10", upgrade.materialCountText.text);
		Tap(upgrade.upgradeButton);
		EngineHost.Run(1f);

		// The material hero is used up, the knight rises above level 1 for 50 coins, and the
		// client's level matches the server's.
		Assert.Equal(0, material.amount);
		Assert.True(knight.level > 1);
		Assert.Equal(coins - 50, onServer.soft1);
		Assert.Equal(knight.level, Item<PlayerCharacterRO>(knight.iuid).Level);
		// The upgrade ends on a scene with an UpgradeCharacterSceneController in it.
		Assert.NotNull(Shown<UpgradeCharacterSceneController>());
	}

	[Fact]
	public void UpgradeWithoutEnoughCoinsSendsNothing()
	{
		// 10 coins is below the 50 an upgrade costs.
		BootToWorldMap(p => { server.State.AddItem(p, "F4-11", true); p.soft1 = 10; });
		GameServerStub.Item knight = onServer.items.First(i => i.cms == "F1-11");
		GameServerStub.Item material = onServer.items.First(i => i.cms == "F4-11");

		Tap(OpenHero(knight.iuid).upgradeButton);
		LondonUpgradeCharacterDialog upgrade = Shown<LondonUpgradeCharacterDialog>();
		Tap(upgrade.scroller.content.GetComponentsInChildren<CharacterButton>().First(b => b.Item.item.IUID == material.iuid));
		Tap(upgrade.upgradeButton);

		// The material and the level stay as they were, and a ribbon mentioning coins is shown.
		Assert.Equal(1, material.amount);
		Assert.Equal(1, knight.level);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<LondonRibbonDialog>(), d => d.content != null && d.content.text.Contains("coins"));
	}

	[Fact]
	public void EvolvingAHeroAtItsTopLevel()
	{
		// Level 10 is the top of the Knight's "Level 1 / 10".
		BootToWorldMap(p => p.items.First(i => i.cms == "F1-11").level = 10);
		GameServerStub.Item knight = onServer.items.First(i => i.cms == "F1-11");
		int coins = onServer.soft1;

		LondonCharacterDialog hero = OpenHero(knight.iuid);
		// At the top level the upgrade section is hidden and evolving is offered.
		Assert.False(hero.upgradeSection.activeSelf);
		Tap(hero.evolveButton);
		Tap(Shown<LondonEvolveCharacterDialog>().evolveButton);
		EngineHost.Run(1f);

		// Evolving turns F1-11 into F1-12 for 500 coins, resets the level to 1, and stores the
		// Guard entry with the knight's own iuid as its source.
		Assert.Equal("F1-12", knight.cms);
		Assert.Equal(new[] { "abl_guard", knight.iuid }, knight.abilitySlots[2]);
		Assert.Equal(1, knight.level);
		Assert.Equal(coins - 500, onServer.soft1);
		Assert.Equal("Knight Captain", Shown<LondonCharacterDialog>().heroName.text);
		Assert.NotNull(Shown<EvolveCharacterSceneController>());
	}

	[Fact]
	public void EvolvingEquipmentNeedsItsMaterials()
	{
		// Sword at level 10, so it can evolve, with the two-piece M1-11 stack available as its
		// material.
		BootToWorldMap(p => p.items.First(i => i.cms == "W1-11").level = 10);
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		GameServerStub.Item stack = onServer.items.First(i => i.cms == "M1-11");
		LondonEquipmentInventoryDialog inventory = OpenEquipmentInventory();
		ContextMenu(inventory, sword.iuid, m => m.infoButton);
		Tap(Shown<LondonEquipmentDialog>().evolveButton);
		LondonEvolveEquipmentDialog evolve = Shown<LondonEvolveEquipmentDialog>();
		// "2/2" means two pieces owned against two needed.
		Assert.Equal("2/2", evolve.materialContainer.GetComponentInChildren<EvolveMaterialButton>().amountText.text);
		Tap(evolve.evolveButton);
		EngineHost.Run(1f);

		Assert.Equal("W1-12", sword.cms);
		// Evolving takes both pieces: the server stack reaches 0, and the client no longer has the
		// item.
		Assert.Equal(0, stack.amount);
		Assert.Null(CSharpSingleton<InventoryService>.Instance.GetItem(stack.iuid));
	}

	[Fact]
	public void AnEvolveMaterialsCardOpensWhereItDrops()
	{
		BootToWorldMap(p => p.items.First(i => i.cms == "W1-11").level = 10);
		ContextMenu(OpenEquipmentInventory(), onServer.items.First(i => i.cms == "W1-11").iuid, m => m.infoButton);
		Tap(Shown<LondonEquipmentDialog>().evolveButton);
		// The number of MainDialogsSet objects is counted before the drops dialog opens, to check
		// below that closing it leaves no extra canvas behind.
		int canvases = UnityEngine.Object.FindObjectsOfType<MainDialogsSet>().Length;
		Tap(Shown<LondonEvolveEquipmentDialog>().materialContainer.GetComponentInChildren<EvolveMaterialButton>());
		EquipmentDroppableEventsDialog drops = Shown<EquipmentDroppableEventsDialog>();

		// The description starts with the material's name in double quotes.
		Assert.StartsWith("\"Iron Ore\"", drops.descriptionText.text);
		Tap(drops.closeButton);
		// Unity's == treats a destroyed object as null, so this passes once the close button has
		// destroyed the dialog.
		Assert.True(drops == null);
		Assert.Equal(canvases, UnityEngine.Object.FindObjectsOfType<MainDialogsSet>().Length);
		// The evolve dialog stays shown underneath.
		Assert.NotNull(Shown<LondonEvolveEquipmentDialog>());
	}

	[Fact]
	public void EvolveIsRefusedWithoutTheMaterials()
	{
		BootToWorldMap(p =>
		{
			p.items.First(i => i.cms == "W1-11").level = 10;
			// Only one piece of the two the evolve needs.
			p.items.First(i => i.cms == "M1-11").amount = 1;
		});
		GameServerStub.Item sword = onServer.items.First(i => i.cms == "W1-11");
		PlayerEquipmentRO item = Item<PlayerEquipmentRO>(sword.iuid);
		// The client service already finds the materials missing before any dialog is opened.
		Assert.False(EvolveItemService.HaveAllRequireMaterials(item));

		// The info dialog is built by hand for the client's item, not reached through the
		// inventory.
		LondonEquipmentDialog info = LondonEquipmentDialog.Init(Utilities.GetDS(), Player, item);
		info.Show();
		EngineHost.Run(1f);
		Tap(info.evolveButton);
		LondonEvolveEquipmentDialog evolve = Shown<LondonEvolveEquipmentDialog>();

		// The evolve button is disabled, the count reads "1/2", and the sword's cms stays
		// unchanged.
		Assert.False(evolve.evolveButton.interactable);
		Assert.Equal("1/2", evolve.materialContainer.GetComponentInChildren<EvolveMaterialButton>().amountText.text);
		Assert.Equal("W1-11", sword.cms);
	}
	#endregion
}
