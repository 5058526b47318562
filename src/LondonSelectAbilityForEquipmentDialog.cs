/*
 * Shows a popup with an equipment slot's current ability beside the ability that new equipment
 * would bring, and lets the player keep either one. The choice goes back through the controller's
 * RaiseOnAbilitySelectedEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonSelectAbilityForEquipmentDialog : LondonRibbonDialog {
	public static string prefabName = "SelectAbilityForEquipmentDialog";

	public SelectAbilityForEquipmentController dialogController;
	public AbilityIconNameView abilityCurrent;
	public AbilityIconNameView abilityNew;

	/// <summary>
	/// Creates the dialog without assigning a controller and without calling Show. FillDialog reads
	/// dialogController, so it must be set before that runs.
	/// </summary>
	public static LondonSelectAbilityForEquipmentDialog Init (MainDialogsSet ds) {
		return Init<LondonSelectAbilityForEquipmentDialog>(layoutPrefabName, ds, prefabName);
	}

	/// <summary>
	/// Assigns the controller before Show. FillDialog reads both abilities from it.
	/// </summary>
	public static LondonSelectAbilityForEquipmentDialog Init (SelectAbilityForEquipmentController dialogController) {
		var dialog = Init<LondonSelectAbilityForEquipmentDialog>(layoutPrefabName, prefabName);
		dialog.dialogController = dialogController;
		dialog.Show ();
		return dialog;
	}

	public override void InitializeDialog()
	{
		base.InitializeDialog();

		SetButton(yesButton, SelectNewAbility, Util.GetWord("ok_button", "Ok"));
		SetButton(noButton, SelectOldAbility, Util.GetWord("no_button", "No"));

		FillDialog();
	}

	/// <summary>
	/// Closes the popup first, then reports the new ability. SelectOldAbility does the same with
	/// oldAbility.
	/// </summary>
	void SelectNewAbility () {
		Back ();
		dialogController.RaiseOnAbilitySelectedEvent (dialogController.newAbility);
	}

	void SelectOldAbility () {
		Back ();
		dialogController.RaiseOnAbilitySelectedEvent (dialogController.oldAbility);
	}

	void FillDialog () {
		abilityCurrent.SetAbility (dialogController.oldAbility.ability);
		abilityNew.SetAbility (dialogController.newAbility.ability);
	}
}
