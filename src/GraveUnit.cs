/*
 * Destructible grave with hit points. Damage lowers HP, clamped at zero, and plays a hit
 * animation. Reaching zero starts a destruction sequence: sound, effect, die animation, dissolve
 * fade, then object destruction. Init must supply the animation, effect and sound controllers
 * before any damage arrives.
 */
using UnityEngine;
using System.Collections;

public class GraveUnit : BaseGameUnit, IDestructible
{
	public int MaxHP
	{
		get { return maxHP; }
		// Setting MaxHP also refills current HP to the new maximum.
		set 
		{ 
			maxHP = value; 
			currentHP = maxHP;
		}
	}

	public bool IsDead
	{
		get { return currentHP <= 0; }
	}

	private int maxHP;
	private int currentHP;

	private GraveAnimationController graveAnimationController;
	private DissolveEffect dissolveEffect;
	private GraveEffectController graveEffectController;
	private GameplaySoundController gameplaySoundController;

	public void Init(GraveAnimationController graveAnimationController, GraveEffectController graveEffectController, GameplaySoundController gameplaySoundController)
	{
		this.graveAnimationController = graveAnimationController;
		this.dissolveEffect = GetComponent<DissolveEffect>();
		this.graveEffectController = graveEffectController;
		this.gameplaySoundController = gameplaySoundController;
	}

	public void TakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit)
	{
		// Example: 3 HP and 5 damage give -2, which is clamped to 0, so the grave is destroyed.
		int nextHP = currentHP - damageAmount;
		if (nextHP < 0)
		{
			nextHP = 0;
		}

		int prevHP = currentHP;
		currentHP = nextHP;

		if (IsDead)
		{
			DestroyGrave();
		}
		else
		{
			PlayTakeDamage();
		}
	}

	/// <summary>
	/// Graves do not retaliate.
	/// </summary>
	public void FightBack(IAttackable attacker)
	{}

	public void DestroyGrave()
	{
		gameplaySoundController.PlayGraveCollapse();
		graveEffectController.PlayEffect();
		StartCoroutine(DestroyRoutine());
	}

	IEnumerator DestroyRoutine()
	{
		currentHP = 0;

		PlayDie();

		// The die animation runs for 2 seconds before the dissolve fade, and 5 more seconds pass
		// before destruction, 7 seconds in all.
		yield return new WaitForSeconds(2f);

		if (dissolveEffect != null)
		{
			dissolveEffect.FadeOut();
		}
		
		yield return new WaitForSeconds(5f);

		Destroy(gameObject);
	}

	public void PlaySpawn()
	{
		graveAnimationController.PlayState(GraveAnimationTrigger.Spawn);
	}

	public void PlayTakeDamage()
	{
		graveAnimationController.PlayState(GraveAnimationTrigger.TakeDamage);
	}

	public void PlayDie()
	{
		graveAnimationController.PlayState(GraveAnimationTrigger.Die);
	}
}
