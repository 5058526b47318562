/*
 * Plays the popup sound effect when called, unless mute is set.
 */
using UnityEngine;

public class DialogPopupSound : MonoBehaviour {
    public bool mute;
    
	public void PlayPopupSound(){
		if(mute == false)
			SoundManager.Instance.PlayFx("Popup");
	}
}
