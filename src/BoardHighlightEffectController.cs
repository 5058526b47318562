/*
 * Highlights board slots whenever TeamMemberPositioning reports a new selection, and on the
 * player's own board aims the selected slot's target line. On an opponent board, the selected
 * unit's target slot comes from the matchmaker. The highlighted set then depends on the unit: a
 * pending ability cast shows nothing, an area attack covers its AOE slots, an element ability
 * covers the slots it affects, and any other case covers the target alone. Every selection change
 * first clears all highlights, so highlights never build up across selections.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardHighlightEffectController : MonoBehaviour
{
    public Color highlightColor;
    public Color damageColor;
    public bool IsOpponentBoard = true;
    /// <summary>
    /// Used to find target slots and, through its abilityController, the gameplay passed to element
    /// abilities.
    /// </summary>
    public GameplayMatchMaker matchmaker;

    private TeamMemberPositioning positioning;
    private TeamBoardController board;
    private bool useSpanning;
    
    /// <summary>
    /// Calling Init here with the cached positioning first removes the handler and then adds it
    /// again, so the handler is registered exactly once.
    /// </summary>
    void Awake()
    {
        board = GetComponent<TeamBoardController>();
        positioning = GetComponent<TeamMemberPositioning>();
        useSpanning = GetComponent<BoardSlotSpanningController>() != null;

        if (positioning != null)
        {
            Init(positioning);
        }
    }

    /// <summary>
    /// Rebinds to a positioning source. Any handler on the previous source is removed before the
    /// new one is subscribed. The matchmaker is replaced only when one is passed.
    /// </summary>
    public void Init(TeamMemberPositioning positioning, GameplayMatchMaker matchmaker=null)
    {
        if (matchmaker != null)
        {
            this.matchmaker = matchmaker;
        }

        if (this.positioning != null)
        {
            this.positioning.OnSelectionChanged -= OnSelectionChanged;
        }

        this.positioning = positioning;
        positioning.OnSelectionChanged += OnSelectionChanged;
    }

    void OnDestroy()
    {
        if (positioning == null)
        {
            return;
        }

        positioning.OnSelectionChanged -= OnSelectionChanged;
    }
 
    public void OnSelectionChanged(TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit)
    {
        ClearAllSlot();

        List<IntVector2> affectedSlotsPosition = new List<IntVector2>();

        PlayerCharacterUnit playerUnit = null;
        // Replaces the slot the selection arrived with by the slot the unit targets. When no unit
        // is selected, the incoming slot is kept.
        if (IsOpponentBoard && selectedUnit != null)
        {
            selectedSlot = matchmaker.GetTargetSlot(selectedUnit.unitPosition);
            playerUnit = selectedUnit as PlayerCharacterUnit;
        }
      
        if (IsOpponentBoard && playerUnit != null)
        {
            if (playerUnit.WillCastAbility())
            {
                // A pending ability cast suppresses highlighting entirely: the list becomes null,
                // and this branch highlights nothing.
                affectedSlotsPosition = null;
            }
            else if (playerUnit.HasAreaAttackAbility() && selectedSlot != null)
            {
                List<UnitSlot> aoeSlots = board.GetSlotsUsingAOEData(playerUnit.GetAreaAttackAbility().AbilityInfo.GetAOEParts(), board.GetPosition(selectedSlot));

                foreach (UnitSlot slot in aoeSlots)
                {
                    affectedSlotsPosition.Add(slot.Position);
                }
            }
            else if (playerUnit.ElementAbility != null && selectedSlot != null)
            {
                // The ability computes its own affected positions from the target slot. The list
                // it returns replaces the empty one.
                affectedSlotsPosition = playerUnit.ElementAbility.GetAffectedSlotPositions(board, selectedSlot.Position, playerUnit, matchmaker.abilityController.gameplay);
            }
            else
            {
                HighlightSlot(selectedSlot);
            }
            
            if (affectedSlotsPosition != null)
            {
                for (int i = 0; i < affectedSlotsPosition.Count; i++)
                {
                    IntVector2 affectedSlotPosition = affectedSlotsPosition[i];

                    UnitSlot affectedSlot = board.GetSlot(affectedSlotPosition.x, affectedSlotPosition.y);
                    HighlightSlot(affectedSlot);
                }
            }
        }
        else
        {
            // Covers own-board selections and opponent-board selections of non-player units. On an
            // opponent board, this is the target slot whenever a unit was selected.
            HighlightSlot(selectedSlot);
        }

        if (!IsOpponentBoard && selectedUnit != null && selectedSlot.Appearance.targetLine != null)
        {
            var line = selectedSlot.Appearance.targetLine;

            PlayerCharacterUnit p = selectedUnit as PlayerCharacterUnit;
            if (p != null && p.WillCastAbility())
            {
                line.gameObject.SetActive(false);
            }
            else
            {
                line.gameObject.SetActive(true);
            }

            UnitSlot target = matchmaker.GetTargetSlot(selectedUnit.unitPosition);

            // Normalised column of the selected slot, used by PointAtPosition. On a board 3 wide,
            // x = 2 gives 1.0 and x = 1 gives 0.5. A board 1 wide keeps 1, which avoids dividing
            // by zero.
            float offset = 1;
            if (board.Dimension.x > 1)
            {
               offset = (float) selectedSlot.Position.x / (board.Dimension.x - 1);
            }

            // The line stays active even when the unit has no target; it is only re-aimed when a
            // target exists.
            if (target != null)
            {
                line.PointAtPosition(target.transform.position, offset);
            }
        }
    }

    private void ClearAllSlot()
    {
        for (int x = 0; x < board.Dimension.x; x ++)
        {
            for (int y = 0; y < board.Dimension.y; y ++)
            {
                UnitSlot openSlot = board.GetSlot(x, y);
                ClearSlot(openSlot);
            }
        }
    }

    /// <summary>
    /// Occupied slots on an opponent board use damageColor, and every other slot uses
    /// highlightColor. For an occupied slot, every slot the unit covers is highlighted, so a unit
    /// spanning several cells lights up as one.
    /// </summary>
    private void HighlightSlot(UnitSlot highlightSlot)
    {
        if (highlightSlot == null)
        {
            return;
        }

        Color color = highlightColor;
        if (IsOpponentBoard && highlightSlot.ContentUnit != null)
        {
            color = damageColor;
        } 

        if (highlightSlot.ContentUnit != null)
        {
            foreach (UnitSlot slot in highlightSlot.ContentUnit.slots)
            {
                slot.Appearance.DoHighlight(color);
            }
        }
        else
        {
            highlightSlot.Appearance.DoHighlight(color);
        }
    }

    private void ClearSlot(UnitSlot slot)
    {
        if (slot == null)
        {
            return;
        }

        slot.Appearance.ClearHighlight();
    }
}
