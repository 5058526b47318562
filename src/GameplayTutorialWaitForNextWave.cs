/*
 * Ends WaitForNextWave steps once a wave has been played. While such a step is current, entering
 * Running marks that a wave ran, and the next return to TeamPositioning ends the step one frame
 * later. The controller ignores state changes during this step, so this component is what advances
 * it.
 */
using UnityEngine;
using System.Collections;

public class GameplayTutorialWaitForNextWave : BaseTutorialController
{
    public GameplayManager      gameplay;

    private GameplayTutorialController		controller;
    private GameplayTutorialAction		action;

    private bool ran;
    
    protected override void Awake()
    {
        base.Awake();

        this.controller = this.GetComponent<GameplayTutorialController>();
        this.controller.OnActionChanged += this.OnActionChanged;
        this.gameplay.OnGameStateChanged += this.OnGameStateChanged;
        
    }
    
    private void Start()
    {
        base.Init();
    }

    private void OnDestroy()
    {
        this.controller.OnActionChanged -= this.OnActionChanged;
        this.gameplay.OnGameStateChanged -= this.OnGameStateChanged;
        
    }
   
    private void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        if (this.action != null && this.action.type == GameplayTutorialAction.ActionType.WaitForNextWave)
        {
            if (newState == GameStateEnum.Running)
            {
                // ran requires a Running phase first, so a TeamPositioning change on its own does
                // not end the step.
                this.ran = true;
            }
            else if (newState == GameStateEnum.TeamPositioning && this.ran)
            {
                this.ran = false;
                // Ending one frame later keeps the step change out of the state-change dispatch
                // that is running now.
                StartCoroutine(this.EndActionDelayedRoutineBody());
            }
        }
    }

     IEnumerator EndActionDelayedRoutineBody()
        {
           
            yield return null;
            this.controller.ActionEnded();
        }
}
