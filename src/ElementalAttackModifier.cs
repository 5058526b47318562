/*
 * Scales attack power by element affinity. If the defender is not a BaseCharacterUnit or has
 * element None, the multiplier stays 1. Otherwise equal elements use the match multiplier and
 * different ones use the mismatch multiplier. An attacker that is not a BaseCharacterUnit counts
 * as None, so it always mismatches an elemental defender. Never expires.
 */
using UnityEngine;

/// <summary>
/// Attack Modifier for calculating attack according to ElementalType
/// </summary>
public class ElementalAttackModifier : AttackModifier
{
    public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDirectHit)
    {
        BaseCharacterUnit attackerUnit = attacker as BaseCharacterUnit;
        BaseCharacterUnit defenderUnit = defender as BaseCharacterUnit;
        ElementalTypes attackerElementType = ElementalTypes.None;
        ElementalTypes defenderElementType = ElementalTypes.None;

        if (attackerUnit != null)
        {
            attackerElementType = attackerUnit.Element;
        }
        if (defenderUnit != null)
        {
            defenderElementType = defenderUnit.Element;
        }
        float multiplier = 1f;
        if (defenderElementType != ElementalTypes.None)
        {
            if (attackerElementType != defenderElementType)
            {
                multiplier = GameConfig.Instance.ElementMismatchMultiplier;
            }
            else if (attackerElementType == defenderElementType)
            {
                multiplier = GameConfig.Instance.ElementMatchMultiplier;
            }
        }
        // Rounds up rather than truncating: a multiplier of 1.5 on attack 7 gives 10.5, which
        // becomes 11.
        return Mathf.CeilToInt(multiplier * attackPower);
    }

    public override bool IsExpired()
    {
        return false;
    }
}
