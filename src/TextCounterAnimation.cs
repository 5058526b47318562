/*
 * Animates a Text toward a target number over about 0.3 seconds. Only one coroutine runs at a
 * time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextCounterAnimation : MonoBehaviour {
	int targetNumber;
	int currentNumber;
	float interpolationTime = 0.3f;

	public Text numberText;
	bool coroutineIsPlaying = false;

	IEnumerator CounterAnimation () {
		coroutineIsPlaying = true;
		var startTime = Time.time;
		while (currentNumber != targetNumber) {
			yield return null;
	        
			// Capping at 1 makes Lerp return the target, so the loop ends by then. Each step lerps
			// from the last shown value: counting up from 0 to 10 at 0.1 shows 1. A target changed
			// mid-run keeps the original start time.
			var normalizedTime = (Time.time - startTime) / interpolationTime;
			if (normalizedTime > 1f)
				normalizedTime = 1f;

			currentNumber = Mathf.CeilToInt (Mathf.Lerp (currentNumber, targetNumber, normalizedTime));
			numberText.text = currentNumber.ToString ();
		}
		coroutineIsPlaying = false;
	}

	void OnDisable () {
		// Unity stops running coroutines when the object is disabled.
		coroutineIsPlaying = false;
	}

	public void UpdateNumber (int newNumber) {
		// While a run is active, only the target changes; the running loop picks it up.
		targetNumber = newNumber;
		if (!coroutineIsPlaying)
			StartCoroutine (CounterAnimation ());
	}
}
