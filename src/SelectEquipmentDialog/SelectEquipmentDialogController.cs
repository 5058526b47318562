/*
 * Carries one equipment change from the player's choice to the backend. ChangeEquipmentAction
 * checks the price against the balance and asks for confirmation once the select-button tutorial
 * is finished. It then lets SelectAbilityForEquipmentController pick the ability slot, and that
 * answer triggers a backend call that either empties the slot or fills it. Any equipment change
 * reported by PlayerEventService is passed on as OnEquipmentChangedOnBackendEvent. oldEquipment is
 * the slot's item at Init; selectedEquipment is set from outside, with null meaning an empty slot.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace SelectEquipmentDialog {
	public class SelectEquipmentDialogController : MonoBehaviour {
		public enum DialogState {
			NewAbilitySelected = 0,
			OldAbilitySelected = 1
		}

		public delegate void OnEquipmentChangedOnBackendHandler();
		public event OnEquipmentChangedOnBackendHandler OnEquipmentChangedOnBackendEvent;

		PlayerEquipmentRO oldEquipment;
		public PlayerEquipmentRO selectedEquipment;
		public DialogState dialogState;

		public EquipmentListController equipmentList;
		public ChangeEquipmentButtonController buttonController;
		public SelectAbilityForEquipmentController selectAbilityController;

		PlayerCharacterRO playerCharacter;
		CharacterSlotEquipmentRO equipmentSlot;
		LondonBaseDarkDialog dialog;

		public void RaiseOnEquipmentChangedOnBackendEvent () {
			if (OnEquipmentChangedOnBackendEvent != null)
				OnEquipmentChangedOnBackendEvent ();
		}

		/// <summary>
		/// Subscribes to the global equipment-changed event, and OnDestroy unsubscribes. Each call
		/// adds another subscription.
		/// </summary>
		public void Init (LondonBaseDarkDialog dialog, PlayerRO player, PlayerCharacterRO playerCharacter, CharacterSlotEquipmentRO equipmentSlot) {
			this.dialog = dialog;
			this.playerCharacter = playerCharacter;
			this.equipmentSlot = equipmentSlot;
			oldEquipment = equipmentSlot.Equipment;

			selectAbilityController.Init (player, playerCharacter, equipmentSlot);
			CSharpSingleton<PlayerEventService>.Instance.OnEquipmentChanged += OnEquipmentChanged;
		}

		void UpdateDialogState (PlayerAbilityClusterRO playerAbility, bool isCharacterAlreadyHasSameAbility = false) {
			if (isCharacterAlreadyHasSameAbility)
				dialogState = DialogState.OldAbilitySelected;
			else
				dialogState = DialogState.NewAbilitySelected;
		}

		/// <summary>
		/// Choosing the item already in the slot does nothing. This includes choosing null for a
		/// slot that is already empty.
		/// </summary>
		public void ChangeEquipmentAction () {
			if (selectedEquipment == oldEquipment)
				return;

			if (!CheckIsEnoughtCurrency ())
				return;

			// Until the select-button lesson is finished, the change runs without a confirmation
			// popup.
			if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished (SelectEquipmentClickSelectButtonTutorial.TutorialKey))
				SelectAbility (selectedEquipment);
			else
				ConfirmDialog (() => { SelectAbility (selectedEquipment); });
		}

		/// <summary>
		/// Removal is chosen only when the slot had an item and the selection is null. Every other
		/// case sets playerEquipment together with the chosen ability slot. Both callbacks in each
		/// array close the loader.
		/// </summary>
		void ChangeAbilityProceed (PlayerEquipmentRO playerEquipment, CharacterSlotAbilityRO abilitySlot) {
			LondonLoaderModal loaderModal = LondonLoaderModal.Init ();
			loaderModal.Show ();

			if (oldEquipment != null && selectedEquipment == null) {
				ApiHandleService<EquipmentSlotService>.Instance.RemoveEquipmentFromSlot (playerCharacter, equipmentSlot, null, new Action[] {
					() => { loaderModal.CloseAllDialogs (); },
					() => { loaderModal.CloseAllDialogs (); }
				});
			} else {
				ApiHandleService<EquipmentSlotService>.Instance.SetEquipmentToSlot (playerEquipment, playerCharacter, equipmentSlot, abilitySlot, new Action[] {
					() => { loaderModal.CloseAllDialogs (); },
					() => { loaderModal.CloseAllDialogs (); }
				});
			}
		}

		/// <summary>
		/// The handler is attached before SetNewAbility because the ability controller can report
		/// synchronously, as it does for items that are neither armor nor a weapon.
		/// </summary>
		void SelectAbility (PlayerEquipmentRO selectedEquipment) {
			selectAbilityController.OnAbilitySelectedEvent += OnAbilitySelected;
			selectAbilityController.SetNewAbility (selectedEquipment);
		}

		/// <summary>
		/// Detaching first keeps a later ability report from starting a second backend call.
		/// </summary>
		void OnAbilitySelected (PlayerEquipmentRO newEquipment, CharacterSlotAbilityRO ability) {
			selectAbilityController.OnAbilitySelectedEvent -= OnAbilitySelected;
			ChangeAbilityProceed (newEquipment, ability);
		}

		void OnDestroy () {
			CSharpSingleton<PlayerEventService>.Instance.OnEquipmentChanged -= OnEquipmentChanged;
		}

		/// <summary>
		/// Fires for any character and slot, not only this dialog's, and ignores its arguments.
		/// </summary>
		void OnEquipmentChanged (PlayerCharacterRO character, CharacterSlotEquipmentRO slot, PlayerEquipmentRO oldEquipments, PlayerEquipmentRO currentEquipments) {
			RaiseOnEquipmentChangedOnBackendEvent ();
		}

		/// <summary>
		/// Only the two named currencies are checked; any other currency passes. For example, a
		/// cost of 50 against a balance of 30 hides the dialog, shows the matching not-enough
		/// dialog and returns false.
		/// </summary>
		bool CheckIsEnoughtCurrency () {
			string currency = ApiHandleService<EquipmentSlotService>.Instance.EquipCurrency (oldEquipment, selectedEquipment);
			int cost = ApiHandleService<EquipmentSlotService>.Instance.EquipCost (oldEquipment, selectedEquipment);

			if (currency == "hard_currency" && cost > Singleton<BalanceService>.Instance.GetBalance (currency)) {
				dialog.Hide (() => { SimpleMessageDialog.ShowNotEnoughGemDialog (dialog.dialogSet); });
				return false;
			}

			if (currency == "soft_currency1" && cost > Singleton<BalanceService>.Instance.GetBalance (currency)) {
				dialog.Hide (() => { SimpleMessageDialog.ShowNotEnoughCoinDialog (dialog.dialogSet); });
				return false;
			}

			return true;
		}

		/// <summary>
		/// Picks the message by which of oldEquipment and selectedEquipment are null. With both
		/// null there is nothing to confirm, so the callback runs at once. Unequipping fills the
		/// pay message with the cost, the currency's display name and the old item's name.
		/// </summary>
		void ConfirmDialog (UnityAction callback) {
			int cost = ApiHandleService<EquipmentSlotService>.Instance.EquipCost (oldEquipment, selectedEquipment);
			string message = string.Empty;
			string currency = ApiHandleService<EquipmentSlotService>.Instance.EquipCurrency (oldEquipment, selectedEquipment);

			if (oldEquipment == null && selectedEquipment != null) {
				message = Util.GetWord ("sure_equip_item_to_empty_slot", "Are you sure that you want to equip <color=green>{0}</color>?");
				message = string.Format (message, selectedEquipment.equipmentInfo.Name);
			}

			if (oldEquipment != null && selectedEquipment != null) {
				message = Util.GetWord ("sure_equip_item", "Are you sure that you want to equip <color=green>{0}</color>? The previous item will be destroyed!");
				message = string.Format (message, selectedEquipment.equipmentInfo.Name);
			}

			if (oldEquipment != null && selectedEquipment == null) {
				message = Util.GetWord ("pay_to_change_item", "Pay {0} {1} to unequip <color=green>{2}</color>?");
				message = string.Format (message, cost, Singleton<BalanceService>.Instance.GetCurrencyName (currency), oldEquipment.equipmentInfo.Name);
			}

			if (oldEquipment == null && selectedEquipment == null) {
				callback ();
				return;
			}

			SimpleMessageDialog.ShowOkCancelDialog (Util.GetWord ("confirm_action", "Confirm action"), message, callback);
		}
	}
}
