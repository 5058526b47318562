/*
 * Stand-in for DOTween (Demigiant): the shortcut tweens on engine components that the game calls.
 * Each tween has the component as its target, so DOKill or DOTween.Kill(component) stops it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public static class ShortcutExtensions {
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
			return DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration) {
			return DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration).SetTarget(target);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration) {
			return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
			return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
		}

		/// <summary>The volume ends between 0 and 1.</summary>
		public static Tweener DOFade(this AudioSource target, float endValue, float duration) {
			endValue = endValue < 0f ? 0f : endValue > 1f ? 1f : endValue;
			return DOTween.To(() => target.volume, x => target.volume = x, endValue, duration).SetTarget(target);
		}

		/// <returns>How many tweens were killed.</returns>
		public static int DOKill(this Component target, bool complete = false) {
			return DOTween.Kill(target, complete);
		}
	}
}
