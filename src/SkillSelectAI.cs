/*
 * Chooses each turn which characters use their active ability, which attack and which stay idle,
 * then reorders the caller's list and sets each unit's action. Ability users are drawn in a
 * weighted random order, revives are limited to the number of dead units, and the count is capped
 * at the troop controller's per-turn maximum. Anything cut from the ability group moves to the
 * attackers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillSelectAI : MonoBehaviour
{
    public GameObject troopGameObject;

    [HideInInspector]
    public ITroopController troopController;

    private int reviveUsed = 0;
    private List<BaseCharacterUnit> allUnits;
    private List<BaseCharacterUnit> idleUnits = new List<BaseCharacterUnit>();
    private List<BaseCharacterUnit> attackingUnits = new List<BaseCharacterUnit>();
    private List<BaseCharacterUnit> skillReadyUnits = new List<BaseCharacterUnit>();
    public  List<BaseCharacterUnit> skillUsingUnits = new List<BaseCharacterUnit>();

    void Start()
    {
        if (troopGameObject != null)
        {
            troopController = troopGameObject.GetComponent<ITroopController>();
        }
    }

    public void DecideOnAction(List<BaseCharacterUnit> allUnits)
    {
        ClearValues();
        this.allUnits = allUnits;
        foreach (BaseCharacterUnit unit in allUnits)
        {
            // Disabled or dead units idle, and units that cannot use an ability right now attack
            // instead. Only the rest compete for ability use.
            if (unit.IsStunned() || unit.IsFrozen() || unit.IsDead)
            {
                idleUnits.Add(unit);
            }
            else if (!unit.HasActiveAbility() || unit.CooldownController.IsCooldownOn() || unit.IsSilenced())
            {
                attackingUnits.Add(unit);
            }
            else skillReadyUnits.Add(unit);
        }

        SortSkillUsingUnits();
        ApplyMaxAbilityUseLimit();
        SortUnitList();
        SetActionType();
    }

    void ClearValues()
    {
        reviveUsed = 0;
        idleUnits.Clear();
        attackingUnits.Clear();
        skillReadyUnits.Clear();
        skillUsingUnits.Clear();
    }

    void SetActionType()
    {
        foreach (BaseCharacterUnit unit in idleUnits)
        {
            unit.Resolver.SetActionType(FightActionType.Idle);
        }

        foreach (BaseCharacterUnit unit in attackingUnits)
        {
            unit.Resolver.SetActionType(FightActionType.Attack);
        }

        foreach (BaseCharacterUnit unit in skillUsingUnits)
        { 
            unit.Resolver.SetAbilityActiontype(); 
        }
    }

    void SortSkillUsingUnits()
    {
        // Each call removes one unit, so looping once per ready unit empties skillReadyUnits in
        // weighted random order.
        for (int i = skillReadyUnits.Count - 1; i >= 0; i--)
            CalculateAbilityWeights();
    }

	void CalculateAbilityWeights () 
    {
        int totalWeight = 0;
        BaseCharacterUnit suitableUnit = null;
        foreach (BaseCharacterUnit unit in skillReadyUnits)
        {
            totalWeight += unit.GetActiveAbilityWeight();
        }

        int rand = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this, null), 0, totalWeight);

        // Example: weights 3, 1 and 6 with rand 5 leave 2, then 1, then -5, so the third unit is
        // picked. Heavier weights cover more of the range.
        foreach (BaseCharacterUnit unit in skillReadyUnits)
        {
            rand -= unit.GetActiveAbilityWeight();
            if (rand < 0)
            {
                suitableUnit = unit;
                break;
            }
        }

        skillReadyUnits.Remove(suitableUnit);
        if (SkipRevive(suitableUnit))
        {
            attackingUnits.Add(suitableUnit);
        }
        else skillUsingUnits.Add(suitableUnit);
    }

    public void ApplyMaxAbilityUseLimit()
    {
        // Units past the limit in draw order fall back to attacking; with a limit of 2 and four
        // drawn, the last two attack.
        List<BaseCharacterUnit> skipedUnits = skillUsingUnits.Skip(troopController.GetMaxAbilitiesUsagePerTurn()).ToList();
        skillUsingUnits.RemoveRange(skipedUnits);
        attackingUnits.AddRange(skipedUnits);
    }

    void SortUnitList()
    {
        // allUnits is the list passed to DecideOnAction, so the caller's list is reordered in
        // place.
        allUnits.Clear();
        allUnits.AddRange(skillUsingUnits);
        allUnits.AddRange(attackingUnits);
        allUnits.AddRange(idleUnits);
    }

    bool SkipRevive(BaseCharacterUnit unit)
    {
        bool skipped = false;
        if (unit.HasReviveAbility())
        {
            // Revive-capable units are admitted only while reviveUsed is below the dead count.
            // With two dead units, a third reviver becomes an attacker.
            if (reviveUsed >= troopController.GetAmountOfDeadUnits())
            {
                skipped = true;
            }
            else reviveUsed++;
        }
        return skipped;
    }
}
