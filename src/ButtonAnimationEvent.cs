/*
 * Plays the positive or negative sound effect on click, as chosen by the isPositiveSound flag.
 */
using UnityEngine;

public class ButtonAnimationEvent : MonoBehaviour {
    public bool isPositiveSound;

    public void PlayOnClickSound() {
        if (isPositiveSound) {
            SoundManager.Instance.PlayFx("Positive", 1f, 1f);
        }else{
            SoundManager.Instance.PlayFx("Negative");
        }
    }
}
