using UnityEngine;

public class MultipliedAttackAbility : BaseActiveAbility {
	/// <summary>
	/// Multiplied attack ability.
	/// This ability is for getting multiple attacks for unit that stack on top of each other
	/// Something like Sprite-Sheet (On map the slot is stack but not the unit)
	/// e.g the hammer class will get double the attacks
	/// </summary>
	/// <param name="abilityVO">Ability VO.</param>
	public MultipliedAttackAbility(ActiveAbilityVO abilityVO): base(abilityVO){
	}

	/// <summary>
	/// Gets the attack multiplier.
	/// </summary>
	/// <value>The attack multiplier.</value>
	public float AttackMultiplier{
		get{
			// The multiplier from data is converted to float; with a value of 2 the damage
			// modifier doubles.
			return (float)abilityVO.multiplier;
		}
	}

	/// <summary>
	/// Activates the ability.
	/// </summary>
	/// <returns><c>true</c>, if ability was activated, <c>false</c> otherwise.</returns>
	/// <param name="caster">Caster.</param>
	public override bool ActivateAbility(BaseCharacterUnit caster){
		bool booleanSuccessResult = base.ActivateAbility (caster);
		if (booleanSuccessResult) {
			// The modifier and extra move are added only when the base activation succeeded.
			AttackIncreaseModifier modifier = new AttackIncreaseModifier ();
			modifier.SetDamageMultiplier (AttackMultiplier);
			caster.AddElementAbilityModifier (modifier);
			// One extra move is granted each time the ability activates.
			caster.AddExtraMove (1);
			ConsoleLog.Log ("Ability \"" + abilityVO.id + "\" activated!!!");
		}
		return booleanSuccessResult;
	}
}
