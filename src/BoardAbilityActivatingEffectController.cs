/*
 * Switches a slot's "activating" effect object on or off so that it matches whether the player
 * unit in that slot has its ability button activated. The controller updates a slot on each unit
 * change reported by the sibling TeamBoardController. Changes to a button's state reach the board
 * only through UpdateAllSlots.
 */
using UnityEngine;

public class BoardAbilityActivatingEffectController : MonoBehaviour
{
  private TeamBoardController board;
    void Awake()
    {
        board = GetComponent<TeamBoardController>();
        // Subscribes during Awake, and the subscription is removed in OnDestroy so the board does
        // not keep calling a destroyed component.
        board.OnUnitChanged += OnUnitChanged;
    }

    void OnDestroy()
    {
        board.OnUnitChanged -= OnUnitChanged;
    }

    private void OnUnitChanged(UnitSlot slot, BaseGameUnit newUnit, BaseGameUnit oldUnit)
    {
        UpdateSlot(slot);
    }

    #region Public
    /// <summary>
    /// Refreshes every slot. The guard covers calls that arrive before Awake has cached the board.
    /// </summary>
    public void UpdateAllSlots()
    {
        if (board == null)
        {
            return;
        }

        var slots = board.GetSlots();
        foreach (UnitSlot slot in slots)
        {
            UpdateSlot(slot);
        }
    }
    #endregion

    /// <summary>
    /// Returns early in bot play and when the slot has no appearance or no activating effect object
    /// to toggle. Only a PlayerCharacterUnit can turn the effect on; an opponent or an empty slot
    /// turns it off.
    /// </summary>
    private void UpdateSlot(UnitSlot slot)
    {
        if (TestGameplay.IsBotPlay || slot == null || slot.Appearance == null || slot.Appearance.activatingEffect == null)
        {
            return;
        }

        PlayerCharacterUnit unit = null;
        if (slot.ContentUnit != null)
        {
            unit = slot.ContentUnit as PlayerCharacterUnit;
        }

        bool showEffect = unit != null && unit.AbilityButton != null && unit.AbilityButton.isActivated;

        // SetActive is called only when the desired state differs from the current one, which
        // leaves an already correct effect untouched.
        if (showEffect && !slot.Appearance.activatingEffect.activeSelf)
        {
            slot.Appearance.activatingEffect.SetActive(true);
        }
        else if (!showEffect && slot.Appearance.activatingEffect.activeSelf)
        {
            slot.Appearance.activatingEffect.SetActive(false);
        }
    }
}
