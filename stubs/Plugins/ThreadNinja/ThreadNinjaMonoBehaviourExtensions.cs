/*
 * Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync. Instead of a background thread the
 * coroutine runs on the behaviour's own coroutine loop on the main thread; the returned Coroutine
 * can be yielded on to wait for it to end.
 */
using System.Collections;
using UnityEngine;

namespace CielaSpike {
	public static class ThreadNinjaMonoBehaviourExtensions {
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) {
			return behaviour.StartCoroutine(routine);
		}
	}
}
