/*
 * Lets an animation's finish be observed: RaiseOnAnimationFinishedEvent notifies code subscribers
 * first and then the inspector-wired UnityEvent.
 */
using UnityEngine; 
using UnityEngine.Events;

public class UIAnimationEventHandler : MonoBehaviour {

	public UnityEvent onAnimationFinish;

	public event OnAnimationFinishedHandler OnAnimationFinishedEvent;
	public delegate void OnAnimationFinishedHandler ();

	public void RaiseOnAnimationFinishedEvent () {
		if (OnAnimationFinishedEvent != null) {
			OnAnimationFinishedEvent ();
		}
		if (onAnimationFinish != null) {
			onAnimationFinish.Invoke ();
		}
	}
}
