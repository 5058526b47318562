/*
 * Coordinates the ability selection dialog. Init filters the character's abilities to the slot's
 * type, wires list selections to the info block and to the button state, and then builds the list.
 * Each selection sets dialogState and rebinds the change button to that ability. A click checks
 * the balance, asks for confirmation, and then shows a loader while the slot service stores the
 * ability. The dialog learns that the change succeeded from PlayerEventService, whose
 * OnAbilityChanged is forwarded as OnAbilityChangedOnBackendEvent.
 */
using SelectAbilityDialog;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SelectAbilityDialog
{
    public class SelectAbilityDialogController : MonoBehaviour
    {
        public delegate void OnAbilityChangedOnBackendHandler();
        public event OnAbilityChangedOnBackendHandler OnAbilityChangedOnBackendEvent;

        public DialogState dialogState;

        public AbilitiesListController abilityList;
        public AbilityInfoBlockController abilityInfoBlock;
        public ChangeAbilityButtonController buttonController;

        private PlayerCharacterRO playerCharacter;
        private CharacterSlotAbilityRO abilitySlot;
        private LondonBaseDarkDialog dialog;

        public enum DialogState
        {
            NewAbilitySelected,
            OldAbilitySelected
        }

        public void RaiseOnAbilityChangedOnBackendEvent()
        {
            if (this.OnAbilityChangedOnBackendEvent != null)
            {
                this.OnAbilityChangedOnBackendEvent();
            }
        }

        public void Init(LondonBaseDarkDialog dialog, PlayerCharacterRO playerCharacter, CharacterSlotAbilityRO abilitySlot, AbilityVO.AbilityType abilityType)
        {
            this.dialog = dialog;
            this.playerCharacter = playerCharacter;
            this.abilitySlot = abilitySlot;

            // GetAllAbilities is called with false and the result is filtered by type, so only
            // abilities that fit this slot are listed.
            List<PlayerAbilityClusterRO> neededAbilities = playerCharacter.GetAllAbilities(false).FindAll(a => a.ability.type == abilityType);

            // Subscriptions come before abilityList.Init because an equipped ability raises its
            // selection while the list is being built; if they were attached later, the info block
            // and button would miss it.
            abilityList.OnAbilitySelectedEvent += abilityInfoBlock.UpdateInfo;
            abilityList.OnAbilitySelectedEvent += UpdateDialogState;
            abilityList.Init(neededAbilities);

            PlayerEventService.Instance.OnAbilityChanged += this.OnAbilityChanged;
        }

        private void UpdateDialogState(PlayerAbilityClusterRO playerAbility, bool isCharacterAlreadyHasSameAbility = false)
        {
            // Placeholder and equipped rows report true, which disables the button; any other
            // ability enables it.
            if (isCharacterAlreadyHasSameAbility)
            {
                this.dialogState = DialogState.OldAbilitySelected;
            }
            else
            {
                this.dialogState = DialogState.NewAbilitySelected;
            }

            this.UpdateChangeAbilityButton(playerAbility);
        }

        private void UpdateChangeAbilityButton(PlayerAbilityClusterRO playerAbility)
        {
            buttonController.UpdateState(this.dialogState);
            // Clearing first leaves a single handler bound to the latest selection; the lambda
            // captures the ability passed in here.
            buttonController.RemoveAllListeners();
            buttonController.OnClickChangeAbilityEvent += () => { this.ChangeAbilityAction(playerAbility); };

        }

        private void ChangeAbilityAction(PlayerAbilityClusterRO playerAbility)
        {
            if (!this.CheckIsEnoughtCurrency())
            {
                return;
            }

            this.ConfirmDialog(() => { this.ChangeAbilityProceed(playerAbility); });
        }

        private void ChangeAbilityProceed(PlayerAbilityClusterRO playerAbility)
        {
            var loaderModal = LondonLoaderModal.Init();
            loaderModal.Show();
            // Either callback destroys the loader; closing the dialog happens separately through
            // the OnAbilityChanged path.
            ApiHandleService<AbilitySlotService>.Instance.SetAbilityToSlot(playerAbility, playerCharacter, abilitySlot, () => { loaderModal.DestroyDialog(); }, () => { loaderModal.DestroyDialog(); });
        }

        private void OnDestroy()
        {
            abilityList.OnAbilitySelectedEvent -= abilityInfoBlock.UpdateInfo;
            abilityList.OnAbilitySelectedEvent -= UpdateDialogState;

            this.buttonController.RemoveAllListeners();

            // The service outlives this dialog, so the handler is removed to stop calls into a
            // destroyed object.
            PlayerEventService.Instance.OnAbilityChanged -= this.OnAbilityChanged;
        }

        private void OnAbilityChanged(PlayerCharacterRO character, CharacterSlotAbilityRO oldAbilitySlot, CharacterSlotAbilityRO newAbilitySlot)
        {
            // The arguments are not checked, so any ability change the service reports closes the
            // dialog.
            this.RaiseOnAbilityChangedOnBackendEvent();
        }

        private bool CheckIsEnoughtCurrency()
        {
            var changeCost = GameConfig.Instance.ChangeAbilityCostCurrencyAmount;
            var changeCurrency = GameConfig.Instance.ChangeAbilityCostCurrencyType;

            // Only these two currency keys are checked, and any other type passes. Example: a
            // hard_currency cost of 50 with a balance of 30 shows the not-enough-gems dialog and
            // returns false.
            if (changeCurrency == "hard_currency" && changeCost > BalanceService.Instance.GetBalance(changeCurrency))
            {
                SimpleMessageDialog.ShowNotEnoughGemDialog(dialog.dialogSet);

                return false;
            }

            if (changeCurrency == "soft_currency1" && changeCost > BalanceService.Instance.GetBalance(changeCurrency))
            {
                SimpleMessageDialog.ShowNotEnoughCoinDialog(dialog.dialogSet);

                return false;
            }

            return true;
        }

        private void ConfirmDialog(UnityAction callback)
        {
            var changeCost = GameConfig.Instance.ChangeAbilityCostCurrencyAmount;
            var changeCurrency = GameConfig.Instance.ChangeAbilityCostCurrencyType;

            // Example: a cost of 50 with the fallback text gives "Pay 50 <currency name> to change
            // your skill?".
            string description = string.Format(Util.GetWord("pay_to_change_skills", "Pay {0} {1} to change your skill?"), changeCost, BalanceService.Instance.GetCurrencyName(changeCurrency));

            SimpleMessageDialog.ShowOkCancelDialog("Confirm action", description, callback);
        }
    }
}
