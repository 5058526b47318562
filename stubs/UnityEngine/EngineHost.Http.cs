// The engine stand-in's own setting for WWW (not Unity's): how long, in real seconds, a frame waits
// for the answer to a request made in an earlier frame before it goes on without it.
namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static double HttpWaitSeconds { get; set; } = 30;
	}
}
