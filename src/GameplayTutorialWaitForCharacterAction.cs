/*
 * Handles WaitForCharacterAction steps. When one becomes current, the character on the step's
 * source slot is registered with the fight resolver as a blocking unit. When the resolver reports
 * that this unit's fight is resolved, the step is ended on the controller. Every action change
 * clears the waiting unit first, so only the current step's unit counts.
 */
using UnityEngine;

public class GameplayTutorialWaitForCharacterAction : BaseTutorialController
{
    public FightResolver fightResolver;

    private GameplayTutorialController			controller;
    private GameplayTutorialAction				action;
    private BaseCharacterUnit waitingUnit;
	
	protected override void Awake()
	{
        base.Awake();

        this.controller = this.GetComponent<GameplayTutorialController>();
        this.controller.OnActionChanged += this.OnActionChanged;
    	this.fightResolver.OnUnitFightResolved += this.HandleOnUnitFightResolved;
	}

    private void Start()
    {
        base.Init();
    }

    private void OnDestroy()
    {
        this.controller.OnActionChanged -= this.OnActionChanged;
    	this.fightResolver.OnUnitFightResolved -= this.HandleOnUnitFightResolved;
    }
   
    private void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;
		this.waitingUnit = null;

		if (action == null || action.type != GameplayTutorialAction.ActionType.WaitForCharacterAction)
			return;

		TeamBoardController board = this.controller.gameplay.teamController.Board;
        UnitSlot slot = board.GetSlot(action.GetCorrectedSrc());
		// The slot's content is kept only if it is a BaseCharacterUnit; otherwise waitingUnit is
		// null.
		this.waitingUnit = slot.ContentUnit as BaseCharacterUnit;
		this.fightResolver.AddResolveBlockingUnit(this.waitingUnit);
    }

	private void HandleOnUnitFightResolved(BaseCharacterUnit unit)
    {
        if (this.action != null && this.action.type == GameplayTutorialAction.ActionType.WaitForCharacterAction && this.waitingUnit != null
			&& unit == this.waitingUnit) 
		{
			// Cleared before notifying, so a second resolve of the same unit cannot end the step
			// again.
			this.waitingUnit = null;
			this.controller.ActionEnded();
		}
    }
}
