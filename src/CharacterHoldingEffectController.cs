/*
 * Shows a card effect and a slot holding effect while the unit belonging to the
 * ActiveAbilityButton on this object is selected during team positioning. Init must be called to
 * subscribe to the positioning events. A selection of this living unit sets the selected flag, and
 * the end of any selection clears it. Update polls that flag every frame, showing the effects
 * while selected and hiding them once afterwards. At most one slot holding effect on the team
 * board is left active by this component.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharacterHoldingEffectController : MonoBehaviour {
    public GameObject cardEffect;

    TeamMemberPositioning positioning;
    ActiveAbilityButton button;
    bool isSelected;
    /// <summary>
    /// Records that effects were turned on, so HideEffect runs once after deselection instead of
    /// every frame.
    /// </summary>
    bool effectShowing;
    /// <summary>
    /// Resolved through the button on each access; it is null when this object has no
    /// ActiveAbilityButton.
    /// </summary>
    PlayerCharacterUnit Unit {
        get {
            if(button == null) {
                return null;
            }
            return button.GetPlayerCharacterunit();
        }
    }
    /// <summary>
    /// Null when any link in the chain is missing; the callers treat that as having no slots.
    /// </summary>
    TeamBoard Board {
        get {
            if(positioning == null ||
                positioning.teamController == null ||
                positioning.teamController.Board == null) {
                return null;
            }
            return positioning.teamController.Board.InternalBoard;
            
        }
    }

    void Awake() {
        button = GetComponent<ActiveAbilityButton>();
    }

    public void Init(TeamMemberPositioning positioning) {
        this.positioning = positioning;

        if(positioning != null) {
            positioning.OnSelectionChanged += HandleOnSelectionChanged;
            positioning.OnSelectionEnding += HandleOnSelectionEnding;
        }
    }

    void HandleOnSelectionEnding(TeamMemberPositioning sender, UnitSlot selectedSlot, UnitSlot originalSlot, BaseGameUnit selectedUnit) {
        SelectEnd();
    }

    /// <summary>
    /// Selecting a different unit does not clear the flag; only the selection-ending event does.
    /// </summary>
    void HandleOnSelectionChanged(TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit) {
        if(selectedUnit == Unit && Unit != null && !Unit.IsDead) {
            SelectStart();
        }
    }

    void OnDestroy() {
        if(positioning != null) {
            positioning.OnSelectionChanged -= HandleOnSelectionChanged;
            positioning.OnSelectionEnding -= HandleOnSelectionEnding;
        }
    }

    public void SelectStart() {
        isSelected = true;
    }

    public void SelectEnd() {
        isSelected = false;
    }

    /// <summary>
    /// ShowEffect repeats every frame while selected, so the highlighted slot is looked up again
    /// and follows whichever slot currently contains the unit.
    /// </summary>
    void Update() {
        if(isSelected) {
            ShowEffect();
        }
        else {
            if(!isSelected && effectShowing) {
                HideEffect();
            }
        }
    }

    void ShowEffect() {
        effectShowing = true;

        if(cardEffect != null && !cardEffect.activeSelf) {
            cardEffect.SetActive(true);
        }
        

        // The card effect still shows for a dead unit, but slot effects are left as they were.
        if(Unit.IsDead) {
            //dont show effect on slot if this unit is in dead state
            return;
        }

        GameObject slotEffect = GetSlotEffect();
        // Every other slot effect is switched off first, so only the unit's slot stays lit; when
        // no slot is found, all are switched off.
        HideAllSlotEffect(slotEffect);

        if(slotEffect != null && !slotEffect.activeSelf) {
            slotEffect.SetActive(true);
        }
    }

    void HideEffect() {
        effectShowing = false;
        if(cardEffect != null && cardEffect.activeSelf) {
            cardEffect.SetActive(false);
        }

        HideAllSlotEffect(null);
    }

    /// <summary>
    /// The first slot that contains the unit wins, so a unit in several slots lights just one of
    /// them.
    /// </summary>
    GameObject GetSlotEffect() {
        List<UnitSlot> slots = GetSlots();
        if(slots == null || slots.Count == 0) {
            return null;
        }
        GameObject slotEffect = null;
        foreach(UnitSlot slot in slots) {
            if(slot == null || slot.Appearance == null) {
                continue;
            }

            if(slot.ContainUnit(Unit)) {
                slotEffect = slot.Appearance.characterHoldingEffect;
                break;
            }
        }

        return slotEffect;
    }

    void HideAllSlotEffect(GameObject exceptEffect) {
        List<UnitSlot> slots = GetSlots();
        if(slots == null || slots.Count == 0) {
            return;
        }

        foreach(UnitSlot slot in slots) {
            if(slot == null || slot.Appearance == null || slot.Appearance.characterHoldingEffect == null) {
                continue;
            }

            if(slot.Appearance.characterHoldingEffect != exceptEffect) {
                if(slot.Appearance.characterHoldingEffect.activeSelf) {
                    slot.Appearance.characterHoldingEffect.SetActive(false);
                }
            }
        }
    }

    List<UnitSlot> GetSlots() {
        if(Board == null) {
            return null;
        }

        List<UnitSlot> slots = Board.GetSlots(false);
        return slots;
    }

}
