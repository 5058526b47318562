/*
 * Shared upgrade dialog: the player picks other items from a grid as material, sees the level the
 * target item would reach and the coins it costs, and Upgrade consumes them on the backend.
 * Subclasses give the item kind: its buttons, its grid, which items are listed and which may be
 * consumed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class LondonUpgradeItemDialog : LondonBaseDarkDialog
{
	[Header("Target")]
	public GameObject targetItemContainer;
	public Text itemNameText;
	public Text levelText;
	public Text nextLevelText;

	[Header("Materials")]
	public GameObject materialContainer;
	public Text materialCountText;
	public Text allItemText;
	public InventorySorting sorting;
	public LoopVerticalScrollRect scroller;
	public GameObject itemGrid;
	public int materialLimit = 10;

	[Header("Upgrade")]
	public Button upgradeButton;
	public Text upgradePriceText;
	public Color enoughCurrencyTextColor = Color.white;
	public Color notEnoughCurrencyTextColor = Color.red;

	protected PlayerItemRO targetItem;
	protected List<SelectableItemTO> selectedItems = new List<SelectableItemTO>();
	protected InventoryGrid itemList;

	private bool previewReachedMaxLevel;

	public void SetItem(PlayerItemRO item)
	{
		targetItem = item;
		FillTargetInfo();
	}

	/// <summary>
	/// Every selected material once per unit of its selected amount.
	/// </summary>
	public List<PlayerItemRO> GetSelectedItems()
	{
		List<PlayerItemRO> materials = new List<PlayerItemRO>();
		foreach (SelectableItemTO selected in selectedItems)
		{
			for (int i = 0; i < selected.amount; i++)
			{
				materials.Add(selected.item);
			}
		}
		return materials;
	}

	public override void InitializeDialog()
	{
		disableYButton = true;
		disableNButton = true;
		disableCButton = true;
		disableQuestionButton = true;
		base.InitializeDialog();

		itemList = CreateInventoryGrid(transform);
		itemList.selectionLimit = materialLimit;
		itemList.SetFilters(FilterFunction, IsAllowToUseAsMaterial, true);
		itemList.SetMode(BaseInventoryGridView.ListMode.MultiSelection);
		itemList.OnSelectedItemsChanged += OnItemSelectedItemChanged;
		itemList.OnSelectionExceedingLimit += WarnSelectionLimit;
		itemList.Init(scroller, itemGrid);
		InitSorting();

		SetButton(upgradeButton, OnUpgradeButton, Util.GetWord("upgrade", "Upgrade"));
		UpdateMaterials();
	}

	protected virtual void InitSorting()
	{
		itemList.InitSorting(sorting, CharacterSortingOptions.sort_level, SortingDirection.Descending);
	}

	protected abstract InventoryEntryButton CreateItemButton(PlayerItemRO item, GameObject container);

	protected abstract InventoryGrid CreateInventoryGrid(Transform parent);

	protected virtual void SetupMaterialIcon(InventoryEntryButton button)
	{
		button.hideInfo = true;
		button.UpdateGraphic();
	}

	/// <summary>
	/// Which items the grid lists.
	/// </summary>
	protected virtual bool FilterFunction(PlayerItemRO item)
	{
		return item != null && item.itemInfo != null && item != targetItem;
	}

	/// <summary>
	/// Which listed items may be picked: locked ones never.
	/// </summary>
	protected virtual bool IsAllowToUseAsMaterial(PlayerItemRO item)
	{
		return item != null && item != targetItem && item.lockState != PlayerItemRO.LockType.Locked;
	}

	protected virtual void OnItemSelectedItemChanged(List<SelectableItemTO> itemList)
	{
		bool added = itemList.Count > selectedItems.Count;
		bool wasAtMaxLevel = previewReachedMaxLevel;
		selectedItems = itemList;
		UpdateMaterials();
		// Material added after the preview already reached the top level would be wasted.
		if (added && wasAtMaxLevel)
		{
			WarnUpgradingMaxLevel();
		}
	}

	protected virtual void WarnUpgradingMaxLevel()
	{
		SimpleMessageDialog.ShowDialog(string.Empty, Util.GetWord("upgrade_max_level_item_warning", "Item have been reached max level"), null);
	}

	private void WarnSelectionLimit()
	{
		InGameNotificationManager.Instance.ShowMessage(string.Format(Util.GetWord("upgrade_material_limit", "You can use up to {0} materials at once"), materialLimit), InGameNotificationManager.MessageColor.Yellow);
	}

	private void FillTargetInfo()
	{
		EraseList(targetItemContainer.transform);
		CreateItemButton(targetItem, targetItemContainer);
		itemNameText.text = targetItem.itemInfo.Name;
		levelText.text = string.Format(Util.GetWord("level_of_max", "Level {0} / {1}"), targetItem.Level, targetItem.itemInfo.max_level);
		UpdateMaterials();
	}

	/// <summary>
	/// Material icons, the count, the level after the upgrade and the price of the selection.
	/// </summary>
	private void UpdateMaterials()
	{
		List<PlayerItemRO> materials = GetSelectedItems();

		EraseList(materialContainer.transform);
		foreach (SelectableItemTO selected in selectedItems)
		{
			InventoryEntryButton button = CreateItemButton(selected.item, materialContainer);
			SetupMaterialIcon(button);
		}
		materialCountText.text = materials.Count + "/" + materialLimit;

		PlayerItemRO upgraded = UpgradeItemService.GetUpgradedItem(targetItem, materials);
		previewReachedMaxLevel = materials.Count > 0 && upgraded.isMaxLevel();
		nextLevelText.text = string.Format(Util.GetWord("level_after_upgrade", "Level {0}"), upgraded.Level);

		int price = UpgradeItemService.GetRequireSoftCurrency(targetItem, materials.Count);
		upgradePriceText.text = price.ToString("N0");
		upgradePriceText.color = UpgradeItemService.HaveEnoughSoftCurrency(targetItem, materials.Count) ? enoughCurrencyTextColor : notEnoughCurrencyTextColor;
		upgradeButton.interactable = materials.Count > 0;
	}

	private void OnUpgradeButton()
	{
		List<PlayerItemRO> materials = GetSelectedItems();
		if (materials.Count == 0)
		{
			return;
		}
		if (!UpgradeItemService.HaveEnoughSoftCurrency(targetItem, materials.Count))
		{
			SimpleMessageDialog.ShowNotEnoughCoinDialog(dialogSet);
			return;
		}
		DoUpgradeItem();
	}

	protected virtual void DoUpgradeItem()
	{
		List<PlayerItemRO> materials = GetSelectedItems();
		string[] iuids = new string[materials.Count];
		for (int i = 0; i < materials.Count; i++)
		{
			iuids[i] = materials[i].IUID;
		}

		ShowSpinner();
		ApiHandleService<UpgradeItemService>.Instance.UpgradeItem(targetItem.IUID, iuids, (playerUpdate, bonusUpgrade) =>
		{
			HideSpinner();
			OnUpgradeItemServiceCallback(playerUpdate, bonusUpgrade);
		}, (message) =>
		{
			HideSpinner();
			InGameNotificationManager.Instance.ShowMessage(message, InGameNotificationManager.MessageColor.Red);
		});
	}

	/// <summary>
	/// The materials are gone from the inventory: the grid is built again and the target item
	/// shown at its new level; at the top level there is nothing left to upgrade.
	/// </summary>
	protected virtual void OnUpgradeItemServiceCallback(PlayerRO playerUpdate, int bonusUpgrade)
	{
		ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerUpdate);

		PlayerItemRO updatedItem = CSharpSingleton<InventoryService>.Instance.GetItem(targetItem.IUID);
		if (updatedItem != null)
		{
			targetItem = updatedItem;
		}
		if (targetItem.isMaxLevel())
		{
			Back();
			return;
		}

		selectedItems = new List<SelectableItemTO>();
		itemList.RenderItemList();
		FillTargetInfo();
	}
}
