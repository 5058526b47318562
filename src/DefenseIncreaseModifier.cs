/*
 * Scales incoming attack power by the configured small-shield multiplier and truncates to int,
 * ignoring attacker, defender and the direct-hit flag.
 */
using UnityEngine;

public class DefenseIncreaseModifier : AttackModifier
{
	public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDiretHit)
	{
		float multiplier = GameConfig.Instance.PowerupShieldSmallMultiplier;
		ConsoleLog.Log("DefenseIncreaseModifier:" + attackPower + "->" + (int)(multiplier * attackPower ));
		return (int)(multiplier * attackPower);
	}

}
