/*
 * Power-up that, on pickup, gives the character a defense-increase damage-taking modifier and then
 * destroys itself.
 */
using UnityEngine;

public class DefenseIncreaseUnit : BasePowerupUnit
{
	public override void AddToCharacter(BaseCharacterUnit character)
	{
		base.AddToCharacter(character);
		DefenseIncreaseModifier mod = this.CreateModifier<DefenseIncreaseModifier>();
		character.AddDamageTakingModifier(mod);

		Destroy(gameObject);
	}
}
