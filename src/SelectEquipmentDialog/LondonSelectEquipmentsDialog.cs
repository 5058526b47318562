/*
 * Lists the items that fit one equipment slot, shows details for the picked item, and lets the
 * player equip it, swap it or empty the slot. Init stores player, character and slot right after
 * creating the dialog. InitComponents reads them to set up the info block, the
 * SelectEquipmentDialogController and the list filters. A list selection is written into the
 * controller's selectedEquipment, and the change button then runs the controller's
 * ChangeEquipmentAction; the remove button does the same with a null selection. When the
 * controller reports a backend equipment change, the dialog ends its tutorial and closes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SelectEquipmentDialog;

public class LondonSelectEquipmentsDialog : BaseInventoryDialog, ITutorialUIComponent, ITutorialUIWithListenerOfFinishEvent {
	PlayerRO player;
	PlayerCharacterRO character;

	EquipmentInfoVO.ItemType equipmentType;
	CharacterSlotEquipmentRO equipmentSlot;

	public EquipmentInfoBlockController infoBlockController;
	public SelectEquipmentDialogController dialogController;
	public ChangeEquipmentButtonController changeEquipmentButton;
	public SelectAbilityForEquipmentController selectAbilityController;

	public Button removeItemButton;
	public RemoveItemController removeItemController;

	#region ITutorialUIWithListenerOfFinishEvent

	event EventHandler OnFinishTutorial;
	/// <summary>
	/// The interface event forwards to the private OnFinishTutorial. That event is raised once the
	/// controller reports an equipment change.
	/// </summary>
	event EventHandler ITutorialUIWithListenerOfFinishEvent.OnFinishTutorial {
		add { OnFinishTutorial += value; }
		remove { OnFinishTutorial -= value; }
	}
	void RaiseOnFinishTutorial() {
		if (OnFinishTutorial != null)
			OnFinishTutorial (this, null);
	}

	#endregion

	#region ITutorialUIComponent

	protected event EventHandler OnReadyForTutorial;
	/// <summary>
	/// Tutorial subscribers are attached to dialogEvents.DialogReadyEvent, not to the
	/// OnReadyForTutorial field.
	/// </summary>
	event EventHandler ITutorialUIComponent.OnReadyForTutorial {
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}

	/// <summary>
	/// For the equip lesson, returns the list entry prepared by PrepareTutorialButton. For the
	/// select-button lesson, returns the change button. Any other key gives null.
	/// </summary>
	public GameObject GetTutorialButton(string tutorialKey = null) {
		if (tutorialKey == SelectEquipmentTutorial.TutorialKey)
			return tutorialButton;
		if (tutorialKey == SelectEquipmentClickSelectButtonTutorial.TutorialKey)
			return changeEquipmentButton.changeEquipmentButton.gameObject;
		return null;
	}

	#endregion

	/// <summary>
	/// equipmentType is taken from the slot, and IsDialogHaveSameType filters the list by it.
	/// equipmentSlot must not be null here.
	/// </summary>
	public void SetDialogParams (PlayerRO player, PlayerCharacterRO character, CharacterSlotEquipmentRO equipmentSlot) {
		this.player = player;
		this.character = character;
		
		this.equipmentSlot = equipmentSlot;
		this.equipmentType = equipmentSlot.slotInfo.item_type;
	}

	public static LondonSelectEquipmentsDialog Init(PlayerRO player, PlayerCharacterRO character, CharacterSlotEquipmentRO equipmentSlot, MainDialogsSet ds) {
		LondonSelectEquipmentsDialog dialog = Init<LondonSelectEquipmentsDialog>("LondonSimpleDarkDialog", ds, "SelectEquipmentDialog");
		dialog.SetDialogParams (player, character, equipmentSlot);
		dialog.gameObject.AddComponent<SelectEquipmentTutorial> ().lessonObject = dialog;
		dialog.gameObject.AddComponent<SelectEquipmentClickSelectButtonTutorial> ().lessonObject = dialog;

		dialog.Show ();

		return dialog;
	}

	public LondonEquipmentList InventoryEquipmentGrid { get { return InventoryItemGrid as LondonEquipmentList; }}

	protected override void InitComponents () {
		InitBaseComponents<LondonEquipmentList> ();

		infoBlockController.Init (this, player, equipmentSlot.Equipment);
		dialogController.Init (this, player, character, equipmentSlot);

		InventoryEquipmentGrid.SetFilters (IsDialogHaveSameType, IsSelectionAllow, true);

		title.text = Util.GetWord ("equipemnts", "Equipments");
		InventoryEquipmentGrid.SetMode (BaseInventoryGridView.ListMode.SingleSelection);

		SetRemoveButton ();

		InventoryEquipmentGrid.OnSelectedItemsChanged += OnEquipmentSelectedInList;
		dialogController.OnEquipmentChangedOnBackendEvent += OnEquipmentChangedOnBackend;

		changeEquipmentButton.Init (equipmentSlot.Equipment);
		// The change button calls the controller directly. OnEquipmentSelectedInList keeps the
		// controller's selectedEquipment current before any click.
		changeEquipmentButton.OnClickChangeEquipmentEvent += dialogController.ChangeEquipmentAction;

		InitTutorials ();
	}

	void InitTutorials () {
		if (TutorialService.Instance.GetCurrentLesson (SelectEquipmentTutorial.TutorialKey) != null)
			StartCoroutine (PrepareTutorialButton ());
	}

	/// <summary>
	/// Waits one second, then picks the first listed button whose item the character can equip. If
	/// none qualifies, it searches all selectable items and rebinds the first button to that item.
	/// The chosen button is scrolled into view before it is stored as tutorialButton. DataLoaded is
	/// raised whether or not a button was found.
	/// </summary>
	IEnumerator PrepareTutorialButton () {
		yield return new WaitForSeconds (1f);
		InventoryEntryButton selectedTutorialButton = null;

		for (int i = 0; i < InventoryEquipmentGrid.ItemButtons.Count; i++) {
			InventoryEntryButton selectedButton = InventoryEquipmentGrid.ItemButtons[i];
			var playerItem = InventoryEquipmentGrid.ItemButtons[i].Item.item as PlayerEquipmentRO;
			
			if (!EquipmentSlotService.Instance.CanEquip (playerItem, character))
				continue;
			
			selectedTutorialButton = selectedButton;
			break;
		}

		if (selectedTutorialButton == null) {
			SelectableItemTO itemToEquip = null;
			foreach (SelectableItemTO selectableItem in InventoryEquipmentGrid.SelectableItems) {
				if (!EquipmentSlotService.Instance.CanEquip (selectableItem.item as PlayerEquipmentRO, character))
					continue;

				itemToEquip = selectableItem;
				break;
			}
			// Reusing a button needs at least one; with an empty grid no tutorial button is set.
			if (itemToEquip != null && InventoryEquipmentGrid.ItemButtons.Count > 0) {
				selectedTutorialButton = InventoryEquipmentGrid.ItemButtons[0];
				InventoryEquipmentGrid.CreateButtonEntry (InventoryEquipmentGrid.ItemButtons[0], itemToEquip);
			}
		}

		if (selectedTutorialButton != null)
			InventoryItemGrid.MoveIntoView (selectedTutorialButton, 0.2f, () => {
				tutorialButton = selectedTutorialButton.gameObject;
				dialogEvents.RaiseDataLoadedEvent ();
			});
		else
			dialogEvents.RaiseDataLoadedEvent ();
	}

	void SetRemoveButton () {
		removeItemController.Init (character, equipmentSlot, dialogController);

		if (removeItemController.HaveToShowButton ()) {
			if (!removeItemButton.gameObject.activeSelf)
				removeItemButton.gameObject.SetActive (true);

			// Listeners are cleared first, so repeated calls don't stack RemoveItem handlers.
			removeItemButton.onClick.RemoveAllListeners ();
			removeItemButton.onClick.AddListener (() => { removeItemController.RemoveItem (); });
			// Set only when the remove button is offered.
			InventoryEquipmentGrid.amountOfFirstEmptySlots = 1;
		} else {
			if (removeItemButton.gameObject.activeSelf)
				removeItemButton.gameObject.SetActive (false);
		}
	}

	protected override void Shown () {
		base.Shown ();
		// Invokes a click on the item already in the slot, so the list starts from the current
		// equipment.
		InventoryEquipmentGrid.InvokeClickOnSelectedItem (equipmentSlot.Equipment);
	}

	/// <summary>
	/// Refuses items the character cannot equip, or that EquipmentSlotService reports as occupied.
	/// An item worn by this same character passes only if it is the one in this slot, so that item
	/// stays selectable and one worn in another of its slots is refused. Items worn by another
	/// character return true if the earlier checks passed.
	/// </summary>
	public bool IsSelectionAllow(PlayerItemRO item) {
		PlayerEquipmentRO playerEquipment = item as PlayerEquipmentRO;
		if (!EquipmentSlotService.Instance.CanEquip (playerEquipment, character))
			return false;

		if (EquipmentSlotService.Instance.IsEquipOccupied (playerEquipment, character))
			return false;

		var charEquipment = InventoryService.Instance.GetPlayerCharacterByEquipment (playerEquipment);
		if ((charEquipment != null) && (character.IUID == charEquipment.IUID)) {
			if ((equipmentSlot.Equipment != null) && (equipmentSlot.Equipment.IUID == playerEquipment.IUID))
				return true;
			else
				return false;
		}

		return true;
	}

	/// <summary>
	/// Rejects null items, items without info, and non-equipment items. For example, in a weapon
	/// slot an armor item returns false.
	/// </summary>
	public bool IsDialogHaveSameType (PlayerItemRO playerItem) {
		if (playerItem == null || playerItem.itemInfo == null || !(playerItem is PlayerEquipmentRO))
			return false;

		var playerEquipment = playerItem as PlayerEquipmentRO;
		
		if (playerEquipment.equipmentInfo.item_type != equipmentType)
			return false;

		return true;
	}

	/// <summary>
	/// Only the first entry is read, matching the single-selection mode. An empty selection leaves
	/// the previous choice in the controller.
	/// </summary>
	void OnEquipmentSelectedInList (List<SelectableItemTO> selectedItems) {
		if (selectedItems.Count == 0)
			return;

		var selectedEquipment = selectedItems[0].item as PlayerEquipmentRO;
		dialogController.selectedEquipment = selectedEquipment;

		infoBlockController.UpdateInfo (selectedEquipment);
		changeEquipmentButton.UpdateButton (selectedEquipment);
	}

	/// <summary>
	/// Unsubscribing before Back makes this run once, even if more change events arrive while the
	/// dialog closes.
	/// </summary>
	void OnEquipmentChangedOnBackend () {
		RaiseOnFinishTutorial ();
		dialogController.OnEquipmentChangedOnBackendEvent -= OnEquipmentChangedOnBackend;
		Back ();
	}

	protected override void InitSorting () {
		InventoryItemGrid.InitSorting<EquipmentSortingOptions> (sorting, EquipmentSortingOptions.sort_star, SortingDirection.Descending);
	}

	protected override void HandleOnListButtonAction (InventoryEntryButton entry) {
	}

	/// <summary>
	/// The same state returns early. Any other state still forces single selection, the mode also
	/// set in InitComponents.
	/// </summary>
	public override void ChangeDialogState(DialogState dialogState) {
		if (this.dialogState == dialogState)
			return;
		this.dialogState = dialogState;

		InventoryEquipmentGrid.SetMode (BaseInventoryGridView.ListMode.SingleSelection);
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
	}
}

namespace SelectEquipmentDialog {
	/// <summary>
	/// Empties the slot by sending a null selection through the controller's normal change path.
	/// Because the slot holds an item, that path ends in the remove branch of ChangeAbilityProceed.
	/// </summary>
	public class RemoveItemController : MonoBehaviour {
		CharacterSlotEquipmentRO equipmentSlot;
		PlayerCharacterRO playerCharacter;
		SelectEquipmentDialogController dialogController;

		public void Init (PlayerCharacterRO playerCharacter, CharacterSlotEquipmentRO equipmentSlot, SelectEquipmentDialogController dialogController) {
			this.equipmentSlot = equipmentSlot;
			this.playerCharacter = playerCharacter;
			this.dialogController = dialogController;
		}

		/// <summary>
		/// The button is offered only while the slot holds an item.
		/// </summary>
		public bool HaveToShowButton () {
			return equipmentSlot.Equipment != null;
		}

		public void RemoveItem () {
			if (equipmentSlot.Equipment != null) {
				dialogController.selectedEquipment = null;
				dialogController.ChangeEquipmentAction ();
			}
		}
	}
}
