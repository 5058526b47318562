/*
 * Equipment inventory dialog with one tab per item type. Selecting a tab stores its type in the
 * static currentTab, which the grid's static filter IsCurrentTabItemType reads, and refreshes the
 * dialog when the type changed. Weapons and armor share one list. Clicking an item scrolls it into
 * view before opening an upgrade-only context menu, and Selling switches the grid to
 * multi-selection, with IsSellSelectionAllow deciding which items may be picked.
 */
using UnityEngine;
using UnityEngine.UI;



public class LondonEquipmentInventoryDialog : BaseInventoryDialog
{
	[Header("Equipment List")]
	public Text itemTitleText;

	public static string baseDialogLayoutPrefabName = "EquipmentInventory";

	public LondonEquipmentList InventoryEquipmentGrid { get { return this.InventoryItemGrid as LondonEquipmentList; } }

	private PlayerEquipmentRO selectedItem;

	public override void InitializeDialog()
	{
		base.InitializeDialog();
	}

	public static LondonEquipmentInventoryDialog Init(MainDialogsSet ds)
	{
		return Init<LondonEquipmentInventoryDialog> ("LondonSimpleDarkDialog", ds, baseDialogLayoutPrefabName);
	}

	protected override void InitComponents()
	{
		base.InitBaseComponents<LondonEquipmentList>();

		// Both filters are static; IsCurrentTabItemType depends on currentTab rather than on this
		// instance.
		this.InventoryEquipmentGrid.SetFilters (IsCurrentTabItemType, IsSellSelectionAllow, true);

		this.title.text = Util.GetWord ("equipments_button", "Equipments");

		this.InitFrontSelectedItemButton<EquipmentButton> ("EquipmentButton");
		// Tabs are set up after the filters because selecting the first tab may refresh the list.
		this.InitTabs ();
	}

	protected override void InitSorting()
	{
		this.InventoryItemGrid.InitSorting<EquipmentSortingOptions> (this.sorting, EquipmentSortingOptions.sort_star, SortingDirection.Descending);
	}

	public EquipmentTabButton[] tabButtons;

	void InitTabs()
	{
		if (tabButtons == null || tabButtons.Length == 0) {
			return;
		}

		foreach (EquipmentTabButton tabButton in this.tabButtons) {
			tabButton.Init (OnTabButton);
		}

		// The first tab is selected, and a refresh happens only if its type differs from
		// currentTab.
		this.SwitchEquipmentList (this.tabButtons[0].itemType);
	}

	void OnTabButton(TabButton selectedButton)
	{
		SwitchEquipmentList (((EquipmentTabButton)selectedButton).itemType);
	}

	/// <summary>
	/// Static, so the value outlives the dialog; a reopened dialog whose first tab matches the last
	/// chosen type skips RefreshDialog.
	/// </summary>
	private static EquipmentInfoVO.ItemType currentTab;
	void SwitchEquipmentList(EquipmentInfoVO.ItemType selectedTab)
	{
		bool anyChange = currentTab != selectedTab;

		currentTab = selectedTab;
		foreach (EquipmentTabButton button in tabButtons) {
			if (button.itemType == selectedTab) {
				button.Select ();
			} else {
				button.Unselect();
			}
		}

		if (this.itemTitleText != null) {
			// Weapon and Armor share one title because they share one list; types not listed leave
			// the title unchanged.
			switch (selectedTab) {
			case EquipmentInfoVO.ItemType.Weapon:
			case EquipmentInfoVO.ItemType.Armor:
				this.itemTitleText.text = Util.GetWord ("item_type_armor_weapon", "Armors&Equipments");
				break;
			case EquipmentInfoVO.ItemType.Rune:
				this.itemTitleText.text = Util.GetWord ("item_type_rune", "Runes");
				break;
			case EquipmentInfoVO.ItemType.Material:
				this.itemTitleText.text = Util.GetWord ("item_type_material", "Materials");
				break;
			case EquipmentInfoVO.ItemType.Anvil:
				this.itemTitleText.text = Util.GetWord ("item_type_anvil", "Anvils");
				break;
			}
		}

		if (anyChange) {
			this.RefreshDialog ();
		}
	}

	protected override void HandleOnListButtonAction (InventoryEntryButton entry)
	{
		if (dialogState == DialogState.Idle && !animating) {
			this.ShowContextMenu (entry as EquipmentButton);
		}
	}

	public static bool IsCurrentTabItemType(PlayerItemRO item)
	{
		if (item == null || item.itemInfo == null || !(item is PlayerEquipmentRO)) {
			return false;
		}

		PlayerEquipmentRO equipment = item as PlayerEquipmentRO;
		EquipmentInfoVO.ItemType itemType = equipment.equipmentInfo.item_type;
		// Armor is folded into Weapon on both sides: an armor item on the Weapon tab gives Weapon
		// == Weapon and passes, and the same holds in reverse.
		if (itemType == EquipmentInfoVO.ItemType.Armor) {
			itemType = EquipmentInfoVO.ItemType.Weapon;
		}

		EquipmentInfoVO.ItemType tabType = currentTab;
		if (tabType == EquipmentInfoVO.ItemType.Armor ) {
			tabType = EquipmentInfoVO.ItemType.Weapon;
		}

		return itemType == tabType;
	}

	public static bool IsSellSelectionAllow(PlayerItemRO item)
	{
		// Sellable only when not locked and not equipped by any character.
		return item != null && item.lockState != PlayerItemRO.LockType.Locked && CSharpSingleton<InventoryService>.Instance.GetPlayerCharacterByEquipment(item as PlayerEquipmentRO) == null;
	}

	void ShowContextMenu(EquipmentButton buttonEntry)
	{
		selectedItem = buttonEntry.TypedItem.item as PlayerEquipmentRO;
		if (selectedItem == null) {
			return;
		}

		bool canUpgrade = !selectedItem.isMaxLevel ();
		bool isInCurrentTeam = false;
		animating = true;

		InventoryItemGrid.MoveIntoView (buttonEntry, 0.2f, () =>
			{
				animating = false;
				// Show context menu after animation
				contextMenu.SetPosition(buttonEntry.GetComponent<RectTransform>(), buttonEntry.transform.parent);
				// Switch and leader options are always off for equipment.
				contextMenu.ShowMenu(canUpgrade, false, false);

				// Show front selected item button
				this.ShowFrontSelectedItemButton(buttonEntry);
			}
		);
	}

	protected override void OpenInfoDialog()
	{
		LondonEquipmentDialog dialog = LondonEquipmentDialog.Init (Utilities.GetDS (), ApiHandleService<PlayerService>.Instance.player, selectedItem);

		Hide (() =>
			{
				CloseFrontOverlay();
				dialog.Show();
			}
		);
	}

	public override void ChangeDialogState(DialogState dialogState)
	{
		if (this.dialogState == dialogState) {
			return;
		}

		this.dialogState = dialogState;

		switch (dialogState) {
		// Switching is treated like Idle because equipment has no team slot to choose.
		case DialogState.Idle:
		case DialogState.Switching:
			if (this.InventoryEquipmentGrid.Mode != BaseInventoryGridView.ListMode.Normal) {
				this.InventoryEquipmentGrid.SetMode (BaseInventoryGridView.ListMode.Normal);
			}

			this.CloseFrontOverlay ();

			break;
		case DialogState.Selling:

			if (this.InventoryEquipmentGrid.Mode != BaseInventoryGridView.ListMode.MultiSelection) {
				this.InventoryEquipmentGrid.SetMode (BaseInventoryGridView.ListMode.MultiSelection);
			}

			break;
		}
	}
}
