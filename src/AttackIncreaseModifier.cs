/*
 * Scales damage from attacks that are not direct hits by damageMultiplier, rounding up, and passes
 * direct hits through unchanged; e.g. 1.5 × 5 = 7.5 gives 8.
 */
using UnityEngine;

public class AttackIncreaseModifier : AttackModifier
{
	private float damageMultiplier = GameConfig.Instance.PowerupSwordSmallMultiplier;
	public void SetDamageMultiplier(float multiplier)
	{
		damageMultiplier = multiplier;
	}

	public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDirectHit)
	{
		if(isDirectHit)
		{
			return attackPower;
		}
		else
		{
			return Mathf.CeilToInt(damageMultiplier*attackPower);
		}
	}
}
