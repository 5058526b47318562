/*
 * For FinishTutorial actions, tells the tutorial controller to finish the tutorial and then
 * reports the action ended with a delay. The finish call comes first, so it runs before the
 * sequence moves on. Other action types are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialFinishTutorial : BaseTutorialController {

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	protected override void Awake(){
		base.Awake ();
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

    void Start()
    {
        Init();
    }

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}
    
    void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
        this.action = action;
		UpdateCue();
    }

    void UpdateCue(){
		if (action == null || action.type != GameplayTutorialAction.ActionType.FinishTutorial) {
			return;
		}
		FinishTutorial ();
	}

    void FinishTutorial(){
		controller.FinishTutorial ();
        controller.ActionEndedDelayed ();
	}
}
