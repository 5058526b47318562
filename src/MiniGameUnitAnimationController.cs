/*
 * Passes jump and attack requests to this object's Animator as triggers, with Jump firing the dash
 * trigger.
 */
using UnityEngine;

public class MiniGameUnitAnimationController : MonoBehaviour {
	
	private Animator animator;
	
	void Start() {
		animator = GetComponent<Animator>();
	}
	
	public void Jump() {
		animator.SetTrigger(UnitAnimationTrigger.dash);
	}

	public void Attack() {
		animator.SetTrigger(UnitAnimationTrigger.attack);
	}
}
