/*
 * Power-up that, on pickup, gives the character an attack-increase element-ability modifier and
 * then destroys itself.
 */
using UnityEngine;

public class AttackIncreaseUnit : BasePowerupUnit
{
	public override void AddToCharacter(BaseCharacterUnit character)
	{
		base.AddToCharacter(character);
		
		AttackIncreaseModifier mod = this.CreateModifier<AttackIncreaseModifier>();
		character.AddElementAbilityModifier(mod);

		Destroy(gameObject);
	}
}
