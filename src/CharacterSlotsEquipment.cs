/*
 * Builds one tile per equipment slot of the hero given to Init and opens the equipment choice for
 * a tapped slot. Unlike the ability tiles it listens to no player events, so UpdateSlots must be
 * called again whenever the worn items change. Each rebuild clears the container and the tile list
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment slots of the hero in the character dialog: one tile a slot with the worn item or the
/// empty slot; a tap on an open slot opens the equipment choice for it, over the character dialog.
/// </summary>
public class CharacterSlotsEquipment : MonoBehaviour
{
    [Tooltip("Parent of the slot tiles")]
    public GameObject slotContainer;
    public string emptySlotSprite = "slot_empty";
    public string blockedSlotSprite = "slot_locked";

    [HideInInspector]
    public List<CharacterSlotItem> equipmentSlots = new List<CharacterSlotItem>();

    LondonCharacterDialog dialog;
    PlayerRO player;
    PlayerCharacterRO character;

    /// <summary>
    /// Init only stores its arguments; UpdateSlots draws the tiles.
    /// </summary>
    public void Init(LondonCharacterDialog dialog, PlayerRO player, PlayerCharacterRO character)
    {
        this.dialog = dialog;
        this.player = player;
        this.character = character;
    }

    public void UpdateSlots()
    {
        Util.EraseList(slotContainer.transform);
        equipmentSlots.Clear();
        if (character == null || character.equipmentSlots == null)
        {
            return;
        }

        foreach (CharacterSlotEquipmentRO slot in character.equipmentSlots)
        {
            CharacterSlotItem slotItem = CharacterSlotItem.Init(slotContainer.transform);
            // A filled slot shows its item's sprite and its level. A Fill slot with no Equipment
            // shows the empty sprite, as an open slot does.
            PlayerEquipmentRO equipment = slot.slot_state == CharacterSlotRO.SlotState.Fill ? slot.Equipment : null;
            if (equipment != null)
            {
                slotItem.SetImage(equipment.itemInfo.src);
                slotItem.SetLevel(equipment.Level.ToString());
                slotItem.lvl.gameObject.SetActive(true);
            }
            else
            {
                slotItem.SetImage(slot.slot_state == CharacterSlotRO.SlotState.Blocked ? blockedSlotSprite : emptySlotSprite);
            }

            // Each button's listener captures its own slot through this local.
            CharacterSlotEquipmentRO tappedSlot = slot;
            // Blocked slots, and every tile when no dialog was given, cannot be tapped.
            slotItem.button.interactable = slot.slot_state != CharacterSlotRO.SlotState.Blocked && dialog != null;
            slotItem.button.onClick.AddListener(() => OpenSelectEquipment(tappedSlot));
            equipmentSlots.Add(slotItem);
        }
    }

    void OpenSelectEquipment(CharacterSlotEquipmentRO slot)
    {
        if (dialog == null)
        {
            return;
        }
        // The dialog set is read before Hide. The choice dialog is created only after the
        // character dialog has hidden, with the slot this tile captured.
        MainDialogsSet ds = dialog.dialogSet;
        dialog.Hide(() =>
        {
            LondonSelectEquipmentsDialog.Init(player, character, slot, ds);
        });
    }
}
