/*
 * Plays the capacity-change particles and fires the animator's CapacityChange trigger, then resets
 * the trigger one frame later so an unused trigger does not start the animation again afterward.
 */
using UnityEngine;
using System.Collections;

public class InventoryCapacityEffectController : MonoBehaviour
{
	public ParticleController effect;
	public Animator animatorController;

	public void PlayEffect ()
	{
		effect.PlayParticles();
		animatorController.SetTrigger (AnimationParam.CapacityChange.ToString());
		StartCoroutine (ResetTrigger());
	}

	IEnumerator ResetTrigger ()
	{
		yield return null;
		animatorController.ResetTrigger (AnimationParam.CapacityChange.ToString());
	}

	enum AnimationParam
	{
		CapacityChange
	}
}
