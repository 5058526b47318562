/*
 * Heals a player character by its magical attack scaled by the ability's multiplier, only when the base
 * activation succeeds.
 */
using UnityEngine;

public class HealAbility : BaseActiveAbility
{
	public HealAbility(ActiveAbilityVO abilityVO) : base(abilityVO)
	{
		
	}
	
	public float HealMultiplier{
		get{ return (float)abilityVO.multiplier; }
	}

	public override bool ActivateAbility (BaseCharacterUnit caster)
	{
		PlayerCharacterUnit characterUnit = caster as PlayerCharacterUnit;
		// The base activation runs only for player characters, because the && stops early on a
		// null cast.
		bool isActivated = characterUnit != null && base.ActivateAbility (caster);
		
		if(isActivated){
			ConsoleLog.Log("Ability \"" + abilityVO.id + "\" activated!!!");
			
			// The result is truncated to an int. For example, magical attack 45 × multiplier 1.5 gives 67.
			int heal = (int)((float)((float)caster.UnitStats.magicalAttack * (float)HealMultiplier));
			characterUnit.HealthRegen (heal);
		}

		return isActivated;
	}
}
