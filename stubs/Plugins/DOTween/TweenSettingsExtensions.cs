/*
 * Stand-in for DOTween (Demigiant): the chained settings of a tween.
 */
namespace DG.Tweening {
	public static class TweenSettingsExtensions {
		public static T SetDelay<T>(this T t, float delay) where T : Tween {
			t.delay = delay;
			return t;
		}

		/// <summary>
		/// Unlike DOTween, no overload takes an overshoot or period.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			t.easeType = ease;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween {
			t.target = target;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action;
			return t;
		}
	}
}
