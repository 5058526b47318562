/*
 * For ResumeEnding actions, clears the gameplay's gameEndBlocking flag so the game ending is no
 * longer held back, then reports the action ended with a delay.
 */
using UnityEngine;

public class GameplayTutorialResumeEnding : MonoBehaviour
{

	GameplayTutorialController controller;
	GameplayTutorialAction action;

	void Awake(){
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}

	void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
		this.action = action;
		if (action != null && action.type == GameplayTutorialAction.ActionType.ResumeEnding) {
			controller.gameplay.gameEndBlocking = false;
			controller.ActionEndedDelayed();
		}
	}
}
