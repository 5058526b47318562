/*
 * For ResumeCharacterActions actions, clears the units that block the fight resolver, then reports
 * the action ended with a delay. Every action change resets waitingUnit, whatever its type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialResumeCharacterActions : BaseTutorialController {

    public FightResolver fightResolver;

	GameplayTutorialController controller;
    GameplayTutorialAction action;
	BaseCharacterUnit waitingUnit;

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
		waitingUnit = null;
		if (action == null || action.type != GameplayTutorialAction.ActionType.ResumeCharacterActions) {
			return;
		}
        // Blocking units are cleared before the action ends, so the fight can go on before the
        // next tutorial step runs.
        fightResolver.ClearResolveBlockingUnits();
        controller.ActionEndedDelayed();
    }

}
