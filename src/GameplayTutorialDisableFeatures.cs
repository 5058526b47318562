/*
 * For DisableFeatures actions, copies the action's active-skill, passive-skill and blast flags
 * onto the tutorial controller. It then asks the ability controller to refresh the ability panel
 * and refreshes the element ability indicator of every character unit on the board. Finally it
 * reports the action finished through ActionEndedDelayed. The flags are written before the
 * refreshes so that the refreshed views can read the new values.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class GameplayTutorialDisableFeatures : BaseTutorialController {

    /// <summary>
    /// Assigned in the inspector; it must be set, because UpdateFeatures calls it unconditionally.
    /// </summary>
    public AbilityController abilityController;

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
		if (action == null || action.type != GameplayTutorialAction.ActionType.DisableFeatures) {
			return;
		}
		UpdateFeatures ();
	}

    void UpdateFeatures(){
		// Only the exact value 1 disables a feature; 0 or any other value enables it again.
		controller.disableActiveSkill = action.disable_active == 1;
        controller.disablePassiveSkill = action.disable_passive == 1;
        controller.disableBlast = action.disable_blast == 1;
        abilityController.UpdateAbilityPanelVisibility();
        UpdateBlast();
        
		controller.ActionEndedDelayed ();
	}

    void UpdateBlast()
    {
        UpdateBlastTypeIndicator(controller.gameplay.teamController.Board.GetAllUnits());
    }

    private void UpdateBlastTypeIndicator(List<BaseGameUnit> units)
    {
        foreach (BaseGameUnit unit in units)
        {
            // Units that are not character units, or that have no indicator, are skipped.
            BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;
            if (characterUnit == null || characterUnit.elementAbilityIndicator == null)
            {
                continue;
            }
            characterUnit.elementAbilityIndicator.UpdateVisibility();
        }
    }

}
