/*
 * Holds turn-tracking fields for co-op gameplay; ResetTurnsWithoutAction sets the idle-turn count
 * to zero and records that an action happened this turn.
 */
using UnityEngine;

public class GameplayCoopController : MonoBehaviour
{
    private int turnsWithoutAction;
    private bool actionWasDoneThisTurn;


    void Start()
    {
    }
    private void ReviveCharacters()
    {
    }

    private void GameOver()
    {
    }

    private void Fight()
    {
    }

    private void PrepareToFight()
    {
    }

    private void ShowWinDialog()
    {
    }

    private void ShowLoseDialog()
    {
    }

    private void ResumeGame()
    {
    }

    public void ResetTurnsWithoutAction()
    {
        turnsWithoutAction = 0;
        actionWasDoneThisTurn = true;
    }
}
