/*
 * Drives the paid "Change" button of the ability dialog. Start wires the button to
 * OnClickChangeAbilityEvent and shows the configured cost amount and currency sprite. UpdateState
 * turns the button on for a new ability and off for one already equipped. The dialog controller
 * replaces the click subscriber on each selection through RemoveAllListeners.
 */
using SelectAbilityDialog;
using UnityEngine;
using UnityEngine.UI;

namespace SelectAbilityDialog
{
    public class ChangeAbilityButtonController : MonoBehaviour
    {
        public delegate void OnClickChangeAbilityHandler();
        public event OnClickChangeAbilityHandler OnClickChangeAbilityEvent;

        public Button changeAbilityButton;
        public Text buttonTitle;
        public Text buttonValue;
        public Image currencyImage;

        public void RaiseClickChangeAbilityEvent()
        {
            if (this.OnClickChangeAbilityEvent != null)
            {
                this.OnClickChangeAbilityEvent();
            }
        }

        public void RemoveAllListeners()
        {
            // Assigning null drops every subscriber at once, so the owner can swap the click
            // handler instead of stacking another.
            this.OnClickChangeAbilityEvent = null;
        }

        void Start()
        {
            this.changeAbilityButton.onClick.RemoveAllListeners();
            this.changeAbilityButton.onClick.AddListener(() => { this.RaiseClickChangeAbilityEvent(); });

            this.buttonTitle.text = Util.GetWord("change_ability_button", "Change");
            // Appending an empty string turns the configured amount into text.
            this.buttonValue.text = GameConfig.Instance.ChangeAbilityCostCurrencyAmount + string.Empty;
            this.currencyImage.sprite = SpriteManager.Instance.GetItemSprite(GameConfig.Instance.ChangeAbilityCostCurrencyType);
        }

        public void UpdateState(SelectAbilityDialogController.DialogState newState)
        {
            // Any state not listed here leaves interactable as it was.
            switch (newState)
            {
                case SelectAbilityDialogController.DialogState.NewAbilitySelected:
                    this.changeAbilityButton.interactable = true;
                    break;

                case SelectAbilityDialogController.DialogState.OldAbilitySelected:
                    this.changeAbilityButton.interactable = false;
                    break;
            }
        }
    }
}
