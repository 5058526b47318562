/*
 * Handles WaitForDuration steps for the tutorial controller on the same object. When such a step
 * becomes current, a coroutine waits for the step's delay in seconds and then tells the controller
 * that the step has ended. Other action types are ignored.
 */
using UnityEngine;
using System.Collections;

public class GameplayTutorialWait : MonoBehaviour
{
    private GameplayTutorialController			controller;
    private GameplayTutorialAction				action;
	
	private void Awake()
	{
        this.controller = this.GetComponent<GameplayTutorialController>();
        this.controller.OnActionChanged += this.OnActionChanged;
	}

    private void OnDestroy()
    {
        this.controller.OnActionChanged -= this.OnActionChanged;
    }

   
    private void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;

        this.UpdateCue();
    }

    private void UpdateCue()
    {
        if (this.action != null && this.action.type == GameplayTutorialAction.ActionType.WaitForDuration)
        {
            StartCoroutine(DoWait());
        }
    }

    IEnumerator DoWait()
    {
           
        yield return new WaitForSeconds(action.delay);

        this.controller.ActionEnded();
    }
	
}
