/*
 * Builds one tile per ability slot of a hero and rebuilds the tiles when the player event service
 * reports a change. Init stores the dialog, player and character. UpdateSlots then clears the
 * container and makes the tiles, wiring each button to open the ability choice for its slot. With
 * no dialog the buttons cannot be pressed and OpenSelectAbility returns at once. The event
 * handlers are attached only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ability slots of a hero: one tile a slot with its ability's icon and name. In the character
/// dialog a tap on an open slot opens the ability choice for it; elsewhere the tiles only show.
/// </summary>
public class CharacterSlotsAbility : MonoBehaviour
{
    [Tooltip("Parent of the slot tiles")]
    public GameObject slotContainer;
    public string emptySlotSprite = "slot_empty";
    public string blockedSlotSprite = "slot_locked";

    [HideInInspector]
    public List<CharacterSlotItem> abilitySlots = new List<CharacterSlotItem>();

    LondonCharacterDialog dialog;
    PlayerRO player;
    PlayerCharacterRO character;

    /// <summary>
    /// Init only stores its arguments and draws nothing, so UpdateSlots has to be called after it.
    /// </summary>
    public void Init(LondonCharacterDialog dialog, PlayerRO player, PlayerCharacterRO character)
    {
        this.dialog = dialog;
        this.player = player;
        SetCharacter(character);
    }

    public void SetCharacter(PlayerCharacterRO character)
    {
        this.character = character;
    }

    /// <summary>
    /// A slot that the backend changes while the tiles show (an ability that comes or goes with
    /// equipment) is shown at once.
    /// </summary>
    void OnEnable()
    {
        // This is paired with the removal in OnDisable, so each enable adds exactly one handler of
        // each kind and a disabled component gets no updates.
        CSharpSingleton<PlayerEventService>.Instance.OnAbilityChanged += OnAbilityChanged;
        CSharpSingleton<PlayerEventService>.Instance.OnSlotStateChanged += OnSlotStateChanged;
    }

    void OnDisable()
    {
        CSharpSingleton<PlayerEventService>.Instance.OnAbilityChanged -= OnAbilityChanged;
        CSharpSingleton<PlayerEventService>.Instance.OnSlotStateChanged -= OnSlotStateChanged;
    }

    void OnSlotStateChanged(CharacterSlotRO oldSlot, CharacterSlotRO newSlot)
    {
        // Only a slot found in this hero's own ability list triggers a rebuild. A slot that is not
        // an ability slot becomes null after the as cast.
        if (character != null && character.abilitySlots != null && character.abilitySlots.Contains(newSlot as CharacterSlotAbilityRO))
        {
            UpdateSlots();
        }
    }

    void OnAbilityChanged(PlayerCharacterRO changed, CharacterSlotAbilityRO oldSlot, CharacterSlotAbilityRO newSlot)
    {
        // Heroes are compared by IUID, not by reference, so a changed copy of the same hero also
        // rebuilds the tiles.
        if (character != null && changed != null && changed.IUID == character.IUID)
        {
            UpdateSlots();
        }
    }

    public void UpdateSlots()
    {
        // Each rebuild starts from an empty container and list, so tiles never pile up. With no
        // character or no slots the result is no tiles.
        Util.EraseList(slotContainer.transform);
        abilitySlots.Clear();
        if (character == null || character.abilitySlots == null)
        {
            return;
        }

        foreach (CharacterSlotAbilityRO slot in character.abilitySlots)
        {
            CharacterSlotItem slotItem = CharacterSlotItem.Init(slotContainer.transform);
            // Only a Fill slot shows its ability. A Fill slot without abilityInfo falls through to
            // the empty sprite, as an open slot does.
            AbilityVO ability = slot.slot_state == CharacterSlotRO.SlotState.Fill ? slot.abilityInfo : null;
            if (ability != null)
            {
                slotItem.SetImage(ability.GetAbilitySrc());
                slotItem.SetText(ability.Name);
                slotItem.textSlot.gameObject.SetActive(true);
            }
            else
            {
                slotItem.SetImage(slot.slot_state == CharacterSlotRO.SlotState.Blocked ? blockedSlotSprite : emptySlotSprite);
            }

            // Each button's listener captures its own slot through this local.
            CharacterSlotAbilityRO tappedSlot = slot;
            // Blocked slots, and every tile when no dialog was given, get a button that cannot be
            // pressed.
            slotItem.button.interactable = slot.slot_state != CharacterSlotRO.SlotState.Blocked && dialog != null;
            slotItem.button.onClick.AddListener(() => OpenSelectAbility(tappedSlot));
            abilitySlots.Add(slotItem);
        }
    }

    void OpenSelectAbility(CharacterSlotAbilityRO slot)
    {
        // A slot without slotInfo opens nothing.
        if (dialog == null || slot.slotInfo == null)
        {
            return;
        }
        LondonSelectAbilityDialog selectAbilityDialog = LondonSelectAbilityDialog.Init(dialog.dialogSet, player, character, slot);
        // The choice dialog is built first and shown only in the callback, once the character
        // dialog has hidden.
        dialog.Hide(() => selectAbilityDialog.Show());
    }
}
