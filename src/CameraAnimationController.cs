/*
 * Starts camera moves by setting Animator bool parameters to true, and nothing here sets them back
 * to false.
 */
using UnityEngine;

public class CameraAnimationController : MonoBehaviour {
	
	public Animator animator;
	
	public CameraAnimationController() {
		
	}

	public void PlayEnterNameDialog() {
		animator.SetBool("play", true);
	}
	
	public void PlayLoginFacebook() {
		animator.SetBool("login", true);
	}
}
