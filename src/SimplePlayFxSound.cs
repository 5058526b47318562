/*
 * Plays sound effects through the shared SoundManager, either by clip, by key or by index into
 * clips.
 */
using UnityEngine;

public class SimplePlayFxSound : MonoBehaviour {
	public AudioClip[] clips;
	
	public void PlaySoundByIndex(int index){
		// Out-of-range indices are ignored silently.
		if(index < 0 || index >= clips.Length){
			return;
		}
		
		AudioClip clip = clips[index];
		PlaySoundByClip(clip);
	}
	
	public void PlaySoundByClip(AudioClip clip){
		SoundManager.Instance.PlayFx(clip);
	}
	
	public void PlaySoundByKey(string key){
		SoundManager.Instance.PlayFx(key);
	}
}
