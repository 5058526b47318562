/*
 * Shows one equipment item in a dark dialog. The three-argument Init builds the dialog and stores
 * the player and item; Showing then fills the title, lock control, info, stars and tab, and sets
 * the upgrade and evolve sections before raising the data-loaded event. The upgrade section shows
 * while the level is below max_level. The evolve section shows only at max_level when a next
 * evolution is named. Each button hides this dialog and shows the matching dialog once hiding
 * finishes. SetData must run before Showing, which reads equipment without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonEquipmentDialog : LondonBaseDarkDialog
{
	public GameObject upgradeSection;
	public GameObject evolveSection;
	public Button evolveButton;
	public Button upgradeButton;
	public EquipmentDialogTabsController tabsController;
	public ItemDialogStarsController starsController;
	public EquipmentDialogInfoController infoController;
	public LockItemController lockItemController;
	private PlayerRO player;
	private PlayerEquipmentRO equipment;
	private bool canEvolve;
	private bool canUpgrade;

	public void SetData (PlayerRO player, PlayerEquipmentRO equipment)
	{
		this.equipment = equipment;
		this.player = player;
	}

	public void SetEquipment (PlayerEquipmentRO equipment)
	{
		this.equipment = equipment;
	}

	private static LondonEquipmentDialog Init (MainDialogsSet ds)
	{
		return InfinityDialogAbstractClass.Init<LondonEquipmentDialog> ("LondonSimpleDarkDialog", ds, "EquipmentDialog");
	}

	public static LondonEquipmentDialog Init (MainDialogsSet ds, PlayerRO player, PlayerEquipmentRO equipment)
	{
		LondonEquipmentDialog dialog = Init (ds);
		dialog.SetData (player, equipment);
		// Showing sets the title again, so an item swapped in through SetEquipment also gets its
		// own title.
		dialog.title.text = Util.GetWord (equipment.equipmentInfo.GetTypeName (false), equipment.equipmentInfo.GetTypeName (false));
		return dialog;
	}

	public override void InitializeDialog ()
	{
		disableQuestionButton = true;
		disableHeaderImage = true;
		base.InitializeDialog ();
	}

	protected override void Showing ()
	{
		base.Showing ();
		title.text = Util.GetWord (equipment.equipmentInfo.GetTypeName (false), equipment.equipmentInfo.GetTypeName (false));
		lockItemController.Init (equipment);
		infoController.Init (equipment);
		UpdateEquipmentInfo ();
		SetUpgradeButton ();
		SetEvolveButton ();
		// Raised only after every section and button has been filled.
		dialogEvents.RaiseDataLoadedEvent ();
	}

	protected void UpdateEquipmentInfo ()
	{
		// Material and Anvil items get no lock control; every other item type shows it.
		bool isMaterial = equipment.equipmentInfo.item_type == EquipmentInfoVO.ItemType.Material
			|| equipment.equipmentInfo.item_type == EquipmentInfoVO.ItemType.Anvil;
		lockItemController.gameObject.SetActive (!isMaterial);
		starsController.UpdateStars (equipment.itemInfo, false);
		tabsController.SetTab (equipment);
		infoController.UpdateInfo ();
		ShowUpgradeSection ();
		ShowEvolveSection ();
	}

	private void ShowEvolveSection ()
	{
		// Only an exact match counts: level 10 with max_level 10 shows evolve if next_evolution is
		// non-empty, while level 9 shows the upgrade section instead.
		canEvolve = equipment.Level == equipment.itemInfo.max_level;
		evolveSection.SetActive (!string.IsNullOrEmpty (equipment.itemInfo.next_evolution) && canEvolve);
	}

	private void ShowUpgradeSection ()
	{
		// This is the opposite of canEvolve, so at most one of the two sections is active at once.
		canUpgrade = equipment.Level < equipment.itemInfo.max_level;
		upgradeSection.SetActive (canUpgrade);
	}

	private void SetUpgradeButton ()
	{
		SetButton (upgradeButton, () => OpenUpgradeDialog (), Util.GetWord ("upgrade", string.Empty));
	}

	private void SetEvolveButton ()
	{
		SetButton (evolveButton, () => OpenEvolveDialog (), Util.GetWord ("evolve", string.Empty));
	}

	private void OpenUpgradeDialog ()
	{
		LondonUpgradeEquipmentDialog upgradeDialog = LondonUpgradeEquipmentDialog.Init (dialogSet, equipment);
		// The upgrade dialog is created first but shown only in the Hide callback, so the two
		// dialogs are never shown together.
		Hide (() => upgradeDialog.Show ());
	}

	private void OpenEvolveDialog ()
	{
		// Unlike the upgrade dialog, the evolve dialog also receives this dialog.
		LondonEvolveEquipmentDialog evolveDialog = LondonEvolveEquipmentDialog.Init (dialogSet, equipment, this);
		Hide (() => evolveDialog.Show ());
	}
}
