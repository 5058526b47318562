/*
 * Stand-in for DOTween (Demigiant): a tween. It waits its delay, then takes its start value and
 * moves towards its end value over its duration, one step each frame of the engine stand-in
 * (DOTweenComponent), eased; at the end it calls OnComplete and is killed. A tween whose target
 * was destroyed, or whose getter or setter throws, is killed quietly, as DOTween's safe mode does.
 */
using System;

namespace DG.Tweening {
	public abstract class Tween {
		internal object target;
		internal float delay;
		internal float duration;
		internal Ease easeType = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool active = true;

		float elapsed;
		bool started;

		internal abstract void Startup();
		internal abstract void Apply(float easedPosition);

		/// <summary>Advances by deltaTime; false once the tween is over.</summary>
		internal bool Step(float deltaTime) {
			if (!active) {
				return false;
			}
			if (TargetDestroyed()) {
				active = false;
				return false;
			}
			elapsed += deltaTime;
			if (elapsed < delay) {
				return true;
			}
			float position = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
			if (!SafeGoto(position)) {
				return false;
			}
			if (position >= 1f) {
				active = false;
				if (onComplete != null) {
					onComplete();
				}
				return false;
			}
			return true;
		}

		internal void Kill(bool complete) {
			if (!active) {
				return;
			}
			active = false;
			if (complete && !TargetDestroyed() && SafeGoto(1f) && onComplete != null) {
				onComplete();
			}
		}

		bool SafeGoto(float position) {
			try {
				if (!started) {
					started = true;
					Startup();
				}
				Apply(EaseCurve.Evaluate(easeType, position));
				return true;
			}
			catch (Exception) {
				active = false;
				return false;
			}
		}

		bool TargetDestroyed() {
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			return (object)unityTarget != null && unityTarget == null;
		}
	}
}
