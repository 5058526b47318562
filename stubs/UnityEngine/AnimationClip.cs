// Stand-in for UnityEngine.AnimationClip: a named clip with a length (one second unless set).
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public bool legacy { get; set; }
	}
}
