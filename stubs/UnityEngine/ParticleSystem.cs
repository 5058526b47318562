// Stand-in for UnityEngine.ParticleSystem: play state only.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool isPaused { get; private set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float duration { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 1f;
		public float startSpeed { get; set; } = 1f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public int particleCount { get { return 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; isPaused = false; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { m_Playing = false; isPaused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return m_Playing; }
		public bool IsAlive(bool withChildren) { return m_Playing; }
		public void Simulate(float t) { }
		public void Emit(int count) { }
	}
}
