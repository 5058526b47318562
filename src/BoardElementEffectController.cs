using UnityEngine;

/// <summary>
/// Tints each board slot with its unit's element. Requires a TeamBoardController on the same
/// object.
/// </summary>
public class BoardElementEffectController : MonoBehaviour
{
  private TeamBoardController board;

  public float elementAlpha = 0.3f;

  void Awake()
  {
    board = GetComponent<TeamBoardController>();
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

  private void UpdateSlot(UnitSlot slot)
  {
    // Do not run on bot side, it will override team effect when sacrifice element, e.g: when someone dies
    if (TestGameplay.IsBotPlay)
    {
      return;
    }

    BaseCharacterUnit unit = null;
    if (slot.ContentUnit != null)
    {
      unit = slot.ContentUnit as BaseCharacterUnit;
    }

    // None and RandomElement have no highlight colour of their own, so those slots are cleared
    // like empty ones.
    if (unit != null && unit.Element != ElementalTypes.None && unit.Element != ElementalTypes.RandomElement)
    {
      slot.Appearance.DoElementHighlight(unit.Element);
    }
    else
    {
      slot.Appearance.ClearElementHighlight();
    }
  }
}
