/*
 * Scales attack power by an opponent unit's war-cry multiplier and truncates to int, so 1.5 on 15
 * gives 22. The attacker is checked first and the defender if the attacker is not an OpponentUnit.
 * A defender's war cry therefore also scales hits it takes. LifeTime comes from the unit bound by
 * init.
 */
using UnityEngine;

/// <summary>
/// Attack Modifier for Warcry
/// </summary>
public class WarCryAttackModifier : AttackModifier {

    public OpponentUnit unit;
    public WarCryAttackModifier(){
    }

    public void init(OpponentUnit unit){
        this.unit = unit;
    }
    
    public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDiretHit)
    {

        float multipler;
            multipler = GetMultiplier(attacker, defender);
        
        return (int)(multipler * attackPower);
    }

    public float GetMultiplier(IAttackable attacker, IDestructible defender){

        float multiplier = 1.0f;
        OpponentUnit attackerUnit = (attacker as OpponentUnit);
            
        // Falls back to the defender only when the attacker is not an OpponentUnit; an opponent
        // attacker without a war cry gives 1.
        if (attackerUnit == null){
            attackerUnit = (defender as OpponentUnit);
        }

        if (attackerUnit != null && attackerUnit.HasWarCry)
        {
            multiplier = attackerUnit.WarCryAttackModifier;
        }
        
        return multiplier;
    }

    public override int LifeTime
    {
        get
        {
            // init must be called before this is read, otherwise unit is null.
            return unit.WarCryDuration;
        }
    }

}
