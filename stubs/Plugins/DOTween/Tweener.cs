/*
 * Stand-in for DOTween (Demigiant): a tween of one value between a start taken from its getter
 * when it starts and a fixed end.
 */
using System;

namespace DG.Tweening {
	public class Tweener : Tween {
		readonly Action startup;
		readonly Action<float> apply;

		internal Tweener(float duration, Action startup, Action<float> apply) {
			this.duration = duration;
			this.startup = startup;
			this.apply = apply;
		}

		internal override void Startup() {
			startup();
		}

		internal override void Apply(float easedPosition) {
			apply(easedPosition);
		}
	}
}
