/*
 * Equipment version of the upgrade dialog: the grid lists only equipment, shows it with equipment
 * buttons, and sorts it by stars, highest first. Worn equipment can never be used as material. The
 * base dialog calls these overrides while it builds the grid, filters entries, and warns when the
 * preview has reached the top level.
 */
using UnityEngine;

/// <summary>
/// Equipment upgrade screen: other equipment is the material, but never a piece a hero wears.
/// </summary>
public class LondonUpgradeEquipmentDialog : LondonUpgradeItemDialog
{
	public static LondonUpgradeEquipmentDialog Init(MainDialogsSet ds, PlayerEquipmentRO targetEquipment)
	{
		LondonUpgradeEquipmentDialog instance = Init<LondonUpgradeEquipmentDialog>("LondonSimpleDarkDialog", ds, "EquipmentUpgrade");
		// SetItem fills the target panel, so the target is known before the dialog is shown.
		instance.SetItem(targetEquipment);
		return instance;
	}

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		title.text = Util.GetWord("upgrade_equipment_title", "Equipment Upgrade");
		allItemText.text = Util.GetWord("all_equipments", "All Equipments");
	}

	protected override bool FilterFunction(PlayerItemRO item)
	{
		// The base check already drops nulls, items without info and the target itself; this adds
		// the equipment-only rule.
		return base.FilterFunction(item) && item is PlayerEquipmentRO;
	}

	protected override bool IsAllowToUseAsMaterial(PlayerItemRO item)
	{
		PlayerEquipmentRO equipment = item as PlayerEquipmentRO;
		// A piece with a PlayerCharacter set is worn by a hero, so it is rejected even though it
		// can still be listed.
		return base.IsAllowToUseAsMaterial(item) && equipment != null && equipment.PlayerCharacter == null;
	}

	protected override void InitSorting()
	{
		itemList.InitSorting(sorting, EquipmentSortingOptions.sort_star, SortingDirection.Descending);
	}

	protected override InventoryEntryButton CreateItemButton(PlayerItemRO item, GameObject container)
	{
		EquipmentButton equipmentButton = EquipmentButton.CreateObject(container);
		equipmentButton.SetItem(item);
		return equipmentButton;
	}

	protected override InventoryGrid CreateInventoryGrid(Transform parent)
	{
		return BaseInventoryGridView.CreateNew<LondonEquipmentList>(parent);
	}

	protected override void WarnUpgradingMaxLevel()
	{
		SimpleMessageDialog.ShowDialog(string.Empty, Util.GetWord("upgrade_max_level_equipment_warning", "Equipment have been reached max level"), null);
	}
}
