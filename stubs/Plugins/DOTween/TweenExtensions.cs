/*
 * Stand-in for DOTween (Demigiant): the controls called on a tween.
 */
namespace DG.Tweening {
	public static class TweenExtensions {
		/// <summary>With complete the tween first jumps to its end and calls OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false) {
			t.Kill(complete);
		}
	}
}
