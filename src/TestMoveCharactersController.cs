/*
 * Debug tool that, after a button tap, moves the local player's first unit once a second while the
 * lobby is in character-positioning mode. Each move goes to the position NewPosition gives, and
 * then the raise animation is forced. Another tap, or leaving that mode, stops the loop. The
 * object removes itself in production builds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TestMoveCharactersController : MonoBehaviour
{
    public TeamBoardController teamController;
    public Toggle toggle;

    private void Start()
    {
        if (AppConfig.IsProduction)
        {
            Destroy(gameObject);
        }
    }

    public void OnClickButton()
    {
        // The toggle shows whether the loop was running before the tap; it is flipped after the
        // action, so it tracks the new state.
        if (toggle.isOn)
        {
            StopLoobMoving();
        }            
        else
        {
            StartLoopMoving();
        }            

        toggle.isOn = !toggle.isOn;
    }

    private void StartLoopMoving()
    {
        StartCoroutine(LoopMoving());
    }

    private void StopLoobMoving()
    {
        // Stops every coroutine on this component, not only the move loop.
        StopAllCoroutines();
    }

    /// <summary>
    /// Fixed at cell (0, 0) here; subclasses can override it to choose other cells.
    /// </summary>
    protected virtual IntVector2 NewPosition()
    {
        return new IntVector2(0, 0);
    }

    private IEnumerator LoopMoving()
    {
        while (LobbyManager.Instance.gameMode == LobbyManager.GameMode.SetCharactersPosition)
        {
            BaseGameUnit gameUnit = LobbyManager.Instance.GetLocalPlayer().GetUnits()[0];
            // The slot is read before the move, so the raise animation can go from the old slot to
            // the new one.
            UnitSlot originalSlot = gameUnit.GetMainSlot();
            teamController.AddUnitAtPosition(gameUnit, NewPosition(), false);

            //raise the character up
            UnitSlot selectedSlot = gameUnit.GetMainSlot();
            TeamMemberPositioning teamPositioning = teamController.gameObject.GetComponent<TeamMemberPositioning>();
            teamPositioning.ForceRaiseOnSelectionEnding(selectedSlot, originalSlot, gameUnit);

            yield return new WaitForSeconds(1.0f);
        }
    }
}
