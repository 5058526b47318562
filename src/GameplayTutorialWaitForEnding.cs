/*
 * Handles WaitForEnding steps. When such a step becomes current, the gameplay manager's
 * gameEndBlocking flag is set and the step is remembered; any other step clears it. On a player
 * win, a remembered step is cleared and the controller advances.
 */
using UnityEngine;

public class GameplayTutorialWaitForEnding : MonoBehaviour
{
    private GameplayTutorialController			controller;
    private GameplayTutorialAction				action;
  
    private void Awake()
    {
        this.controller = this.GetComponent<GameplayTutorialController>();
        this.controller.OnActionChanged += this.OnActionChanged;
        this.controller.gameplay.OnPlayerWin += this.OnPlayerWin;
    }

    private void OnDestroy()
    {
        this.controller.OnActionChanged -= this.OnActionChanged;
        this.controller.gameplay.OnPlayerWin -= this.OnPlayerWin;
    }

    private void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;

        if (action != null && action.type == GameplayTutorialAction.ActionType.WaitForEnding)
        {
            this.controller.gameplay.gameEndBlocking = true;
        }
        else
        {
            // Keeping the action only for this type means OnPlayerWin acts only during an ending
            // step.
            this.action = null;
        }
    }

    private void OnPlayerWin(GameplayManager sender)
    {
        if (this.action != null)
        {
            // Cleared first, so a repeated win event advances the sequence only once.
            this.action = null;
            this.controller.ActionEnded();
        }
    }
}
