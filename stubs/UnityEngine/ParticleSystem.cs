// Stand-in for UnityEngine.ParticleSystem: play state on the frame loop's time, no particles drawn.
// A system that does not loop stops once its duration and its particles' lifetime have passed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		static readonly List<ParticleSystem> s_Live = new List<ParticleSystem>();

		[NonSerialized] bool m_Playing;
		[NonSerialized] bool m_Paused;
		[NonSerialized] float m_Time;

		static ParticleSystem()
		{
			EngineHost.AfterUpdate += () =>
			{
				foreach (ParticleSystem p in s_Live.ToArray())
					if (((Component)p).IsAlive && p.m_Playing && !p.m_Paused && p.gameObject.activeInHierarchy) p.Advance(Time.deltaTime * p.playbackSpeed);
			};
			EngineHost.ResetAll += s_Live.Clear;
		}

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isStopped { get { return !m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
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
		public float time { get { return m_Time; } set { m_Time = value; } }
		/// <summary>
		/// Always 0 in this stub, which keeps no particles, unlike Unity, which returns the number
		/// of live particles.
		/// </summary>
		public int particleCount { get { return 0; } }

		internal override void OnEngineAwake() { s_Live.Add(this); }

		internal override void OnEngineEnable()
		{
			if (playOnAwake) Play(false);
		}

		internal override void OnEngineDisable() { m_Playing = false; }

		internal override void OnEngineDestroy() { s_Live.Remove(this); }

		void Advance(float dt)
		{
			m_Time += dt;
			if (!loop && m_Time >= startDelay + duration + startLifetime)
			{
				m_Playing = false;
				m_Time = 0f;
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_Playing) p.m_Time = 0f;
				p.m_Playing = true;
				p.m_Paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_Playing = false;
				p.m_Paused = false;
				p.m_Time = 0f;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.m_Playing) p.m_Paused = true;
		}

		public void Clear() { Clear(true); }
		/// <summary>
		/// Does nothing in this stub; Unity removes all particles the systems have emitted.
		/// </summary>
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.m_Playing) return true;
			return false;
		}

		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

		// Runs the system forward by t and leaves it paused there, as Unity does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (restart || !p.m_Playing) p.m_Time = 0f;
				p.m_Playing = true;
				p.m_Paused = true;
				p.m_Time += t;
				if (!p.loop && p.m_Time >= p.startDelay + p.duration + p.startLifetime) { p.m_Playing = false; p.m_Paused = false; p.m_Time = 0f; }
			}
		}

		/// <summary>
		/// Emits nothing in this stub; Unity spawns count particles at once.
		/// </summary>
		public void Emit(int count) { }
	}
}
