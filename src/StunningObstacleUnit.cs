/*
 * Obstacle that any damage destroys outright, with a camera shake. When it acts on a player
 * character, a character with the RockIgnoring passive gets one extra move, and any other
 * character is left unchanged.
 */
using UnityEngine;

public class StunningObstacleUnit : BaseGameUnit, IDestructible, IObstacle
{
	public override bool IsWaveMember
	{
		get { return false; }
	}

	public void TakeActionOnCharacter(PlayerCharacterUnit character)
	{
		if (character != null)
		{
			if (IsCharacterImmune(character))
			{
				character.AddExtraMove(1);
			}
		}
	}

	protected virtual bool IsCharacterImmune(PlayerCharacterUnit character)
	{
		bool isImmune = (character != null) && (character.HasPassiveAbility (PassiveAbilityTypes.RockIgnoring));
		return isImmune;
	}

	public void TakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit)
	{
		CameraShake.action.EnableShake();
		Destroy(gameObject);
	}
	public void FightBack(IAttackable attacker)
	{}
}
