/*
 * Action kinds a fighter plays, and fight phases numbered explicitly from NonFighting 0 to
 * FightingEnded 6.
 */
using UnityEngine;

public enum FightActionType{
	/// <summary>
	/// Idle is 0, so it is the default action for an unset field.
	/// </summary>
	Idle,
	Attack, 	//Either melee or ranged
	Ability, 	//triggerred for active character only
    Cast,       //Cast mostly for opponent trigger animation, therefore, it is there
	SpecialAttack,
	Collect
}

#pragma warning disable 0419
public enum FightingStateEnum
{
	NonFighting         = 0,
	PlayerAction    = 1,
	OpponentDying   = 2,
	OpponentAction  = 3,
	PlayerDying     = 4,
	ApplyStatusEffect   = 5,
	FightingEnded   = 6
}
#pragma warning restore 0419
