/*
 * Receives damage with element and hit info, and can fight back.
 */
using UnityEngine;

public interface IDestructible {
	void TakeDamage (IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit);
	void FightBack (IAttackable attacker);
}
