/// <summary>
/// Scales an attack by the berserk multiplier from GameConfig when either side is a berserk
/// OpponentUnit, checking the attacker first and then the defender. The modifier never expires.
/// </summary>
public class BerserkAttackModifier : AttackModifier
{
    public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDiretHit)
    {
        float multiplier = GetMultiplier(attacker, defender);
        // The cast truncates toward zero: a multiplier of 1.5 on 7 gives 10.5, returned as 10.
        return (int)(multiplier * attackPower);
    }

    public float GetMultiplier(IAttackable attacker, IDestructible defender)
    {
        float multiplier = 1.0f;
        var opp = attacker as OpponentUnit;
        if(opp == null)
        {
            opp = defender as OpponentUnit;
        }

        if(opp != null && opp.IsBerserk)
        {
            multiplier = GameConfig.Instance.BerserkDamageMultiplier;
        }

        return multiplier;
    }

    public override bool IsExpired()
    {
        return false;
    }
}
