/*
 * A unit that locks a target and attacks an IDestructible.
 */
using UnityEngine;

public interface IAttackable {
	BaseGameUnit GetLockedTargetUnit ();
	void DoAttack (IDestructible target, bool isDirectHit,bool isElementalAbility = false);
}
