/*
 * Stand-in for Thread Ninja (CielaSpike): the yields that move a coroutine between a background
 * thread and Unity's main thread. Here every such coroutine runs on the main thread's coroutine
 * loop (see ThreadNinjaMonoBehaviourExtensions), so both are a plain yield of one frame.
 */
namespace CielaSpike {
	public static class Ninja {
		public static readonly object JumpToUnity = null;
		public static readonly object JumpBack = null;
	}
}
