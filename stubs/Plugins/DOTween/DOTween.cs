/*
 * Stand-in for DOTween (Demigiant): the static entry. It creates tweens, keeps the running ones
 * and steps them each frame with the engine stand-in's scaled Time.deltaTime, from a hidden
 * object ([DOTween], kept across scenes) that it makes when the first tween starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public static class DOTween {
		static readonly List<Tween> running = new List<Tween>();
		static DOTweenComponent driver;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			float start = 0f;
			return Add(new Tweener(duration, () => start = getter(), t => setter(start + (endValue - start) * t)));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			Vector3 start = Vector3.zero;
			return Add(new Tweener(duration, () => start = getter(), t => setter(start + (endValue - start) * t)));
		}

		/// <summary>Turns towards the rotation of the Euler angles endValue.</summary>
		public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration) {
			Quaternion start = Quaternion.identity;
			Quaternion end = Quaternion.Euler(endValue);
			return Add(new Tweener(duration, () => start = getter(), t => setter(Quaternion.Slerp(start, end, t))));
		}

		/// <summary>Tweens only the alpha; the other channels stay as the getter gives them.</summary>
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) {
			float start = 0f;
			return Add(new Tweener(duration, () => start = getter().a, t => {
				Color color = getter();
				color.a = start + (endValue - start) * t;
				setter(color);
			}));
		}

		/// <summary>Kills the tweens of a target; with complete they first jump to their end.</summary>
		public static int Kill(object targetOrId, bool complete = false) {
			int killed = 0;
			foreach (Tween tween in running.ToArray()) {
				if (tween.active && Equals(tween.target, targetOrId)) {
					tween.Kill(complete);
					killed++;
				}
			}
			running.RemoveAll(tween => !tween.active);
			return killed;
		}

		internal static T Add<T>(T tween) where T : Tween {
			if (driver == null) {
				GameObject holder = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(holder);
				driver = holder.AddComponent<DOTweenComponent>();
			}
			running.Add(tween);
			return tween;
		}

		/// <summary>Tweens started during the step (say in an OnComplete) take their first step next frame.</summary>
		internal static void Step(float deltaTime) {
			foreach (Tween tween in running.ToArray()) {
				tween.Step(deltaTime);
			}
			running.RemoveAll(tween => !tween.active);
		}
	}
}
