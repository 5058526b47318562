/*
 * Keeps slot appearances in step with board contents. A unit removed from a slot is reparented
 * under this object, keeping its world position. For a unit occupying more than one slot, every
 * slot except its main one is shown as spanned.
 */
using UnityEngine;

public class BoardSlotSpanningController : MonoBehaviour {

    TeamBoardController board;

    void Awake(){
            board = GetComponent<TeamBoardController>();
            board.OnUnitChanged += OnUnitChanged;
    }

    void OnDestroy(){
            board.OnUnitChanged -= OnUnitChanged;
    }

    void OnUnitChanged(UnitSlot slot, BaseGameUnit newUnit, BaseGameUnit oldUnit){
        if(TestGameplay.IsBotPlay) {
            return;
        }

        if(oldUnit != null && oldUnit.transform.parent != this.transform){
            oldUnit.transform.SetParent(this.transform, true);
        }
        bool shouldSpan = false;
        if(newUnit != null && newUnit.slots != null && newUnit.slots.Count > 1){
            shouldSpan = true;
        }

        // For a two-slot unit whose unitPosition is (1,0), the slot at (1,0) gets SetSpan(false)
        // and its other slot gets SetSpan(true). An empty or single-slot assignment always clears
        // the span.
        bool isMainSlot = shouldSpan && newUnit.unitPosition == slot.Position;
        slot.Appearance.SetSpan(shouldSpan && !isMainSlot);
    }
}
