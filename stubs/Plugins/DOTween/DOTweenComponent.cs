/*
 * Stand-in for DOTween (Demigiant): the hidden component whose Update steps every tween.
 */
using UnityEngine;

namespace DG.Tweening {
	internal sealed class DOTweenComponent : MonoBehaviour {
		void Update() {
			DOTween.Step(Time.deltaTime);
		}
	}
}
