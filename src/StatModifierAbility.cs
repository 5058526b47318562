/*
 * Static helpers that turn an ability's actionValue into stat changes. HPAdd and HPReduce heal or
 * damage a unit directly. The Max*Addition methods route through DoLogic to change a unit's stats
 * in place. ModifyAttack and ModifyDefense return only the deltas as a separate Stats. All of them
 * size the change with Calculate, which IsMoreBeneficial also uses to rank two abilities.
 */
using UnityEngine;

public class StatModifierAbility
{
	/// <summary>
	/// Selects which stat DoLogic changes.
	/// </summary>
	public enum StatType{
		HP,Attack,Defense
	}
    public StatModifierAbility()
    {

    }

    /// <summary>
    /// Numeric heals actionValue truncated to an int. Percentage heals actionValue times the
    /// caster's magicalAttack, so 0.5 with magicalAttack 40 heals 20. Any other value type heals
    /// nothing.
    /// </summary>
    public static void HPAdd(AbilityGameplayTO ability,BaseCharacterUnit affectedUnit)
    {
        if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Numeric)
        {
            int healedValue = (int)ability.AbilityInfo.actionValue;
            affectedUnit.HealthRegen(healedValue);
        }
        else if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Percentage)
        {
            int healedValue = (int)(ability.AbilityInfo.actionValue * ability.Caster.UnitStats.magicalAttack);
            affectedUnit.HealthRegen(healedValue);
        }
    }

    /// <summary>
    /// Uses the same amounts as HPAdd, but applies them as non-elemental damage credited to the
    /// caster, with a fresh AttackInfo.
    /// </summary>
    public static void HPReduce(AbilityGameplayTO ability, BaseCharacterUnit affectedUnit)
    {
        if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Numeric)
        {
            int damageTaken = (int)ability.AbilityInfo.actionValue;
            affectedUnit.TakeDamage(ability.Caster, damageTaken,ElementalTypes.None,new AttackInfo(),false);
        }
        else if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Percentage)
        {
            int damageTaken = (int)(ability.AbilityInfo.actionValue * ability.Caster.UnitStats.magicalAttack);
            affectedUnit.TakeDamage(ability.Caster, damageTaken,ElementalTypes.None,new AttackInfo(),false);
        }
    }

	public static void MaxHpAddition(AbilityGameplayTO ability, BaseCharacterUnit affectedUnit){
		DoLogic (ability, affectedUnit, StatType.HP);
	}

	public static void MaxAttackAddition(AbilityGameplayTO ability, BaseCharacterUnit affectedUnit){
		DoLogic (ability, affectedUnit, StatType.Attack);
	}

	public static void MaxDefenseAddition(AbilityGameplayTO ability, BaseCharacterUnit affectedUnit){
		DoLogic (ability, affectedUnit, StatType.Defense);
	}

	/// <summary>
	/// Changes the affected unit's stats in place. The damage type picks the physical stat, the
	/// magical stat, or both under Any. HP is only raised under Any, and there CurrentHP is set to
	/// the new maximum and RaiseOnHPSet is fired. An HP request with Physical or Magical changes
	/// nothing.
	/// </summary>
	private static void DoLogic(AbilityGameplayTO ability, BaseCharacterUnit affectedUnit, StatType statType){
		if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
			if (statType == StatType.Attack) {
				affectedUnit.UnitStats.physicalAttack += Calculate (ability, affectedUnit.UnitStats.physicalAttack);
			} else if (statType == StatType.Defense) {
				affectedUnit.UnitStats.physicalDefense += Calculate (ability, affectedUnit.UnitStats.physicalDefense);				
			}
		} else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
			if (statType == StatType.Attack) {
				affectedUnit.UnitStats.magicalAttack += Calculate (ability, affectedUnit.UnitStats.magicalAttack);
			} else if (statType == StatType.Defense) {
				affectedUnit.UnitStats.magicalDefense += Calculate (ability, affectedUnit.UnitStats.magicalDefense);
			}
		} else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Any) {
			if (statType == StatType.Attack) {
				affectedUnit.UnitStats.physicalAttack += Calculate (ability, affectedUnit.UnitStats.physicalAttack);
				affectedUnit.UnitStats.magicalAttack += Calculate (ability, affectedUnit.UnitStats.magicalAttack);
			} else if (statType == StatType.Defense) {
				affectedUnit.UnitStats.physicalDefense += Calculate (ability, affectedUnit.UnitStats.physicalDefense);
				affectedUnit.UnitStats.magicalDefense += Calculate (ability, affectedUnit.UnitStats.magicalDefense);
			} else if (statType == StatType.HP) {
				affectedUnit.UnitStats.hitPoint += Calculate (ability, affectedUnit.UnitStats.hitPoint);
				affectedUnit.CurrentHP = affectedUnit.UnitStats.hitPoint;
				affectedUnit.RaiseOnHPSet();
			}
		}
	}

    /// <summary>
    /// The cast truncates toward zero, so a change of -7.6 becomes -7.
    /// </summary>
    public static int Calculate(AbilityGameplayTO ability,int stat)
    {
		return (int)Calculate (ability, (float)stat);
    }

	/// <summary>
	/// The sign comes from IsBuff: +1 for a buff and -1 otherwise. Numeric gives ±actionValue.
	/// Percentage gives ±actionValue times stat, so a debuff of 0.2 on stat 50 gives -10.
	/// PercentFromOriginal ignores stat and scales the caster's magicalAttack instead. Any other
	/// type gives 0.
	/// </summary>
	public static float Calculate(AbilityGameplayTO ability,float stat)
	{
		float modifiedValue = 0;
		int p = 1;
		if (!ability.AbilityInfo.IsBuff())
		{
			p = -1;
		}
		if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Numeric)
		{
			modifiedValue = (ability.AbilityInfo.actionValue * p);
		}
		else if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.Percentage)
		{
			modifiedValue = (ability.AbilityInfo.actionValue * stat * p);
		}
		else if (ability.AbilityInfo.action_value_type == AbilityVO.ActionValueType.PercentFromOriginal)
		{
			modifiedValue = (ability.AbilityInfo.actionValue * ability.Caster.UnitStats.magicalAttack * p);
		}
		return modifiedValue;
	}

	/// <summary>
	/// Returns a new Stats that holds only the defense change, not the new total. originalStats is
	/// just read, and fields outside the damage type keep their Stats defaults.
	/// </summary>
	public static Stats ModifyDefense(Stats originalStats, AbilityGameplayTO ability){
		Stats statValue = new Stats ();

		if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
			statValue.physicalDefense += Calculate(ability,originalStats.physicalDefense);
		}else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
			statValue.magicalDefense += Calculate(ability,originalStats.magicalDefense);
		}else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Any) {
			statValue.physicalDefense += Calculate(ability,originalStats.physicalDefense);
			statValue.magicalDefense += Calculate(ability,originalStats.magicalDefense);
		}
		return statValue;
	}

	/// <summary>
	/// Same pattern as ModifyDefense, applied to the attack fields.
	/// </summary>
	public static Stats ModifyAttack(Stats originalStats, AbilityGameplayTO ability){
		Stats statValue = new Stats ();

		if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
			statValue.physicalAttack += Calculate(ability,originalStats.physicalAttack);
		}else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
			statValue.magicalAttack += Calculate(ability,originalStats.magicalAttack);
		}else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Any) {
			statValue.physicalAttack += Calculate(ability,originalStats.physicalAttack);
			statValue.magicalAttack += Calculate(ability,originalStats.magicalAttack);
		}
		return statValue;
	}

	/// <summary>
	/// Picks one base value from ability1's action and damage type: hitPoint, a defense stat, an
	/// attack stat, or 1 for Any and other actions. Both abilities are applied to that base and the
	/// results compared. With base 100, a Percentage buff of 0.2 gives 120 and a Numeric buff of 15
	/// gives 115, so the result is true.
	/// </summary>
	public static bool IsMoreBeneficial(AbilityGameplayTO ability1,AbilityGameplayTO ability2, Stats unitStats){
		float unit1Value = 0;
		if (ability1.AbilityInfo.action == AbilityVO.ActionType.HPAddition) {
			unit1Value = unitStats.hitPoint;
		} else if (ability1.AbilityInfo.action == AbilityVO.ActionType.DefenseAddition ||
			   ability1.AbilityInfo.action == AbilityVO.ActionType.DefenseReduction ||
			   ability1.AbilityInfo.action == AbilityVO.ActionType.DamageInputAddition ||
			   ability1.AbilityInfo.action == AbilityVO.ActionType.DamageInputReduction) {
			if (ability1.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
				unit1Value = unitStats.physicalDefense;
			} else if (ability1.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
				unit1Value = unitStats.magicalDefense;
			} else {
				//ANY
				unit1Value = 1;
			}
		} else if (ability1.AbilityInfo.action == AbilityVO.ActionType.AttackAddition ||
			       ability1.AbilityInfo.action == AbilityVO.ActionType.AttackReduction ||
			       ability1.AbilityInfo.action == AbilityVO.ActionType.DamageOutputAddition ||
			       ability1.AbilityInfo.action == AbilityVO.ActionType.DamageOutputReduction) {
			if (ability1.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
				unit1Value = unitStats.physicalAttack;
			} else if (ability1.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
				unit1Value = unitStats.magicalAttack;
			} else {
				//ANY
				unit1Value = 1;
			}
		} else {
			//Default
			unit1Value = 1;
		}

		//[1] Increasing
		float unit1StatResult = unit1Value + Calculate (ability1, unit1Value);
		// ability2 is measured against ability1's base value; its own action and damage type are
		// not consulted, though its sign still comes from its own IsBuff.
		float unit2StatResult = unit1Value + Calculate (ability2, unit1Value);
		// ability1 alone decides the direction: for a buff the higher result counts as more
		// beneficial, otherwise the lower one does.
		if (ability1.AbilityInfo.IsBuff ()) {
			return unit1StatResult > unit2StatResult;
		}
		//[2] Decreasing
		return unit1StatResult < unit2StatResult;
	}

	/// <summary>
	/// Create the disease ability from the original ability
	/// Remove some unneccessary part of the ability xml.
	/// </summary>
	/// <returns>The disease ability.</returns>
	/// <param name="ability">Ability.</param>
	public static AbilityGameplayTO CreateDiseaseAbility(AbilityGameplayTO ability){
		//Extract from the old one.
		AbilityVO newAbilityVO = new AbilityVO ();
		// Only turn_duration and the caster are taken from the source ability. The rest is fixed:
		// a passive Disease that targets allies or self, with success chance 1 and no item
		// attached.
		newAbilityVO.buff_src = "disease";
		newAbilityVO.turn_duration = ability.AbilityInfo.turn_duration;
		newAbilityVO.type = AbilityVO.AbilityType.Passive;
		newAbilityVO.animation_type = AbilityVO.AnimationType.Passive;
		newAbilityVO.action = AbilityVO.ActionType.Disease;
		newAbilityVO.target = AbilityVO.TargetType.AlliesSelf;
		newAbilityVO.successChance = 1;
		PlayerAbilityClusterRO playerAbilityCluster = new PlayerAbilityClusterRO ((PlayerItemRO)null, newAbilityVO);
		AbilityGameplayTO resultAbilityTO = new AbilityGameplayTO(playerAbilityCluster,ability.Caster);
		return resultAbilityTO;
	}

}
