/*
 * Plays a caster's spell: the cast animation with an optional camera zoom, then, after staged
 * delays, the casting effect, the icon, and finally the buffs and ability effects on all units.
 * AddBuffsToList rebuilds every unit's buff lists from the caster's active abilities. Only after
 * that does the controller apply the abilities and play their feedbacks. The delays run one after
 * another, so each one starts when the previous step ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitCastFeedback : BaseUnitCastFeedback
{
    protected override IEnumerator PlayCastFeedbackCoroutine()
	{
        // Idle is started after playIdleDelay, while the rest of the cast carries on.
        StartCoroutine(PlayIdle());

		if (isZoomEnabled)
		{
			StartCoroutine(CameraFocusIn(casterUnit.gameObject));
			StartCoroutine(CameraFocusOut());
		}
		      
        casterUnit.animationController.PlayState(UnitAnimationStates.Cast);

		yield return new WaitForSeconds(castingEffectAppearDelay);
        CreateCastingEffect(casterUnit);

		yield return new WaitForSeconds(iconAppearDelay);
	    CreateCastingIcon(casterUnit);
        
		yield return new WaitForSeconds(effectAppearDelay);
		AddBuffsToList();
        
		abilityController.ApplyAbilities(allUnits);
		yield return StartCoroutine(abilityController.ApplyFeedbacks(allUnits));
        
		yield return new WaitForSeconds(castEndDelay);
		yield return null;
    }
    
    private IEnumerator PlayIdle()
    {
        yield return new WaitForSeconds(playIdleDelay);
        
        casterUnit.animationController.PlayState(UnitAnimationStates.Idle);
    }

    private void AddBuffsToList()
	{
		List<AbilityGameplayTO> abilities = casterUnit.GetActiveAbilities();
        
		foreach (var unitController in allUnits)
		{
			// Both buff lists of every unit are emptied first, so only buffs from this cast's
			// abilities remain.
			unitController.BuffController.buffs.Clear();
			unitController.BuffController.feedbackBuffs.Clear();
		}

		foreach (AbilityGameplayTO ability in abilities)
		{
			if (abilities.IsNullOrEmpty())
				break;

			// One-time and on-hit abilities add no buff here.
			if (ability.AbilityInfo.IsOneTimeAbility() || ability.IsOnHitType())
			{
				continue;
			}

		    affectedSlots.Clear();

			// Affected slots are worked out again for each ability, starting from the caster.
			affectedSlots = abilityController.GetAffectedSlots(casterUnit, ability);
			affectedUnits.Clear();
			// Immune units are left out when collecting affected units.
			affectedUnits = abilityController.GetAffectedUnits(affectedSlots, ability, checkImmunities: true);

			foreach (BaseCharacterUnit unit in affectedUnits)
			{
				unit.BuffController.AddBuff(ability);
			}
		}
	}
	
	private IEnumerator CastRevive()
	{
		List<AbilityGameplayTO> abilities = casterUnit.GetActiveAbilities();
		foreach (var ability in abilities)
		{
			if (ability.IsRevive())
			{
				foreach (BaseCharacterUnit unit in allUnits)
				{
					abilityController.ApplyAbility(unit, ability);
					yield return new WaitForSeconds(abilityController.feedbackDuration);
				}
			}
		}
	}
}
