/*
 * Drives the equip or change button of the equipment dialog. Init wires the click to
 * OnClickChangeEquipmentEvent, remembers the item currently in the slot and resets the button.
 * UpdateButton then sets the label and shows the swap price only when something is already
 * equipped. It enables the button only when a real, different item is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelectEquipmentDialog
{
    public class ChangeEquipmentButtonController : MonoBehaviour
    {
        public delegate void OnClickChangeEquipmentHandler();
        public event OnClickChangeEquipmentHandler OnClickChangeEquipmentEvent;

        private PlayerEquipmentRO oldEquipment;

        public Button changeEquipmentButton;
        public Text buttonTitle;
        public GameObject priceContainer;
        public Text buttonValue;
        public Image currencyImage;

        public void RaiseClickChangeEquipmentEvent()
        {
            if (OnClickChangeEquipmentEvent != null)
            {
                OnClickChangeEquipmentEvent();
            }
        }

        public void RemoveAllListeners()
        {
            OnClickChangeEquipmentEvent = null;
        }

        void Start()
        {
            buttonTitle.text = Util.GetWord("equip_equipment_button", "Equip");
            priceContainer.SetActive(false);
            changeEquipmentButton.interactable = false;
        }

        public void Init(PlayerEquipmentRO oldEquipment)
        {
            // Listeners are cleared first so repeated Init calls leave a single click handler.
            changeEquipmentButton.onClick.RemoveAllListeners();
            changeEquipmentButton.onClick.AddListener(() => { RaiseClickChangeEquipmentEvent(); });

            this.oldEquipment = oldEquipment;
            this.UpdateButton(null);
        }

        public void UpdateButton(PlayerEquipmentRO newEquipment)
        {
            // With an item already in the slot the label reads "Change", otherwise "Equip".
            if (oldEquipment != null)
            {
                buttonTitle.text = Util.GetWord("change_equipment_button", "Change");
            }
            else
            {
                buttonTitle.text = Util.GetWord("equip_equipment_button", "Equip");
            }

            // With no selection, the price is hidden and the button disabled, after the label has
            // been set.
            if (newEquipment == null)
            {
                priceContainer.SetActive(false);
                changeEquipmentButton.interactable = false;
                return;
            }
            
            if (oldEquipment != null)
            {
                priceContainer.SetActive(true);
                // The cost comes from the slot service for the old and new pair, and the currency
                // sprite from the new item's unequip cost type.
                buttonValue.text = ApiHandleService<EquipmentSlotService>.Instance.EquipCost(oldEquipment, newEquipment) + string.Empty;
                currencyImage.sprite = SpriteManager.Instance.GetItemSprite(newEquipment.equipmentInfo.unequip_cost_currency_type);
            }

            // Items are compared by reference, so choosing the item already equipped leaves the
            // button disabled. Example: with nothing equipped, any chosen item enables it.
            changeEquipmentButton.interactable = oldEquipment != newEquipment;
        }
    }
}
