/*
 * For BlockActiveAbility actions, shows or hides blockingObject according to the action's boolean
 * value, then reports the action finished through ActionEndedDelayed. Other action types are
 * ignored and leave the blocker as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialBlockActiveAbility : BaseTutorialController {

	public GameObject blockingObject;

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	protected override void Awake(){
		base.Awake ();
		controller = GetComponent<GameplayTutorialController>();
		// Needs a GameplayTutorialController on the same GameObject; the handler is removed again
		// in OnDestroy.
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
		if (action == null || action.type != GameplayTutorialAction.ActionType.BlockActiveAbility) {
			return;
		}
		UpdateBlocking ();
	}

    void UpdateBlocking(){
		blockingObject.SetActive (action.ValueBool);
		controller.ActionEndedDelayed ();
	}
}
