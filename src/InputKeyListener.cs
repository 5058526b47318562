/*
 * Raises OnBackAndroidButtonEvent on the frame Escape, Unity's Android back key, is pressed;
 * nothing happens without subscribers.
 */
using UnityEngine;

public class InputKeyListener : MonoBehaviour 
{
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(OnBackAndroidButtonEvent != null)OnBackAndroidButtonEvent();
		}
	}

	public delegate void KeyDownHandler();
	public event KeyDownHandler OnBackAndroidButtonEvent;
}
