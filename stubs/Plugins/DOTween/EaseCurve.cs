/*
 * Stand-in for DOTween (Demigiant): the ease curves, the usual Penner equations over a position
 * from 0 to 1 (Back with DOTween's default overshoot of 1.70158).
 */
using System;

namespace DG.Tweening {
	internal static class EaseCurve {
		/// <summary>
		/// Back eases always use this overshoot, while real DOTween lets a tween pass another
		/// through SetEase.
		/// </summary>
		const float Overshoot = 1.70158f;

		internal static float Evaluate(Ease ease, float t) {
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.InQuad: return In(t, 2);
				case Ease.InOutQuad: return InOut(t, 2);
				case Ease.InCubic: return In(t, 3);
				case Ease.OutCubic: return Out(t, 3);
				case Ease.InOutCubic: return InOut(t, 3);
				case Ease.InQuart: return In(t, 4);
				case Ease.OutQuart: return Out(t, 4);
				case Ease.InOutQuart: return InOut(t, 4);
				case Ease.InQuint: return In(t, 5);
				case Ease.OutQuint: return Out(t, 5);
				case Ease.InOutQuint: return InOut(t, 5);
				case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InOutCirc:
					return t < 0.5f
						? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f
						: ((float)Math.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1f) / 2f;
				case Ease.InElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3)));
				case Ease.OutElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3))) + 1f;
				case Ease.InOutElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					double wave = Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5));
					return t < 0.5f
						? -(float)(Math.Pow(2, 20 * t - 10) * wave) / 2f
						: (float)(Math.Pow(2, -20 * t + 10) * wave) / 2f + 1f;
				case Ease.InBack: return t * t * ((Overshoot + 1) * t - Overshoot);
				case Ease.OutBack: {
					float u = t - 1f;
					return 1f + (Overshoot + 1) * u * u * u + Overshoot * u * u;
				}
				case Ease.InOutBack: {
					float s = Overshoot * 1.525f;
					float u = 2f * t;
					return t < 0.5f
						? u * u * ((s + 1) * u - s) / 2f
						: ((u - 2) * (u - 2) * ((s + 1) * (u - 2) + s) + 2f) / 2f;
				}
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce:
					return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
				default: return Out(t, 2);
			}
		}

		static float In(float t, int power) {
			return (float)Math.Pow(t, power);
		}

		static float Out(float t, int power) {
			return 1f - (float)Math.Pow(1f - t, power);
		}

		static float InOut(float t, int power) {
			return t < 0.5f
				? (float)(Math.Pow(2, power - 1) * Math.Pow(t, power))
				: 1f - (float)Math.Pow(2 - 2 * t, power) / 2f;
		}

		static float OutBounce(float t) {
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
