// Stand-in for UnityEngine.Time: simulated time that EngineHost advances by a fixed delta a frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameDelta = 1f / 30f;

		static float s_TimeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; internal set; }
		public static int renderedFrameCount { get { return frameCount; } }
		public static float captureFramerate { get; set; }
		public static bool inFixedTimeStep { get; internal set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static float LevelLoadTime;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = LevelLoadTime = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedTimeStep = false;
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameDelta;
			unscaledTime += FrameDelta;
			// Steps by the simulated frame and not by wall-clock time as in Unity, so it always
			// equals unscaledTime.
			realtimeSinceStartup += FrameDelta;
			deltaTime = FrameDelta * s_TimeScale;
			time += deltaTime;
		}
	}
}
