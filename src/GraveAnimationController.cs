/*
 * Names the triggers a grave animation uses and passes a chosen trigger to the Animator given
 * through Init, which must run first.
 */
using UnityEngine;

public class GraveAnimationTrigger
{
	public static readonly string Spawn = "spawn";
	public static readonly string TakeDamage = "take_damage";
	public static readonly string Die = "die";
}

public class GraveAnimationController : MonoBehaviour
{
	private Animator animator;
	
	public void Init(Animator animator)
	{
		this.animator = animator;
	}
	
	public void PlayState(string state)
	{
		animator.SetTrigger(state);
	}
}
