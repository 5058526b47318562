// Stand-in for UnityEngine.AudioSource and AudioListener: state only, no device. A clip plays for
// its length on unscaled time (by pitch), a looping one until stopped; one-shots play beside it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> s_Live = new List<AudioSource>();

		float m_Volume = 1f;
		[NonSerialized] bool m_Playing;
		[NonSerialized] bool m_Paused;
		[NonSerialized] float m_Delay;
		[NonSerialized] readonly List<float> m_OneShots = new List<float>();

		static AudioSource()
		{
			EngineHost.AfterUpdate += () =>
			{
				if (AudioListener.pause) return;
				foreach (AudioSource s in s_Live.ToArray())
					if (s.isActiveAndEnabled) s.Tick(Time.unscaledDeltaTime);
			};
			EngineHost.ResetAll += s_Live.Clear;
		}

		public AudioClip clip { get; set; }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get { return (m_Playing && !m_Paused) || m_OneShots.Count > 0; } }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;

		internal override void OnEngineAwake() { s_Live.Add(this); }

		internal override void OnEngineEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		internal override void OnEngineDisable()
		{
			m_Playing = false;
			m_OneShots.Clear();
		}

		internal override void OnEngineDestroy() { s_Live.Remove(this); }

		void Tick(float dt)
		{
			float step = dt * Math.Abs(pitch);
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= step;
				if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
			}
			if (!m_Playing || m_Paused) return;
			if (m_Delay > 0f)
			{
				m_Delay -= dt;
				return;
			}
			if (clip == null)
			{
				m_Playing = false;
				return;
			}
			time += step;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else
			{
				time = 0f;
				m_Playing = false;
			}
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_Paused = false;
			m_Delay = 0f;
			time = 0f;
		}

		public void Play(ulong delay)
		{
			Play();
			m_Delay = delay / 44100f;
		}

		public void PlayDelayed(float delay)
		{
			Play();
			m_Delay = delay;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// volumeScale is ignored here; a one-shot is only its clip length counting down, and
			// it keeps isPlaying true until that runs out.
			if (clip == null || !isActiveAndEnabled) return;
			m_OneShots.Add(clip.length);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_OneShots.Clear();
			time = 0f;
		}

		public void Pause() { m_Paused = m_Playing; }

		public void UnPause() { m_Paused = false; }

		// A temporary object that plays the clip and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}
	}

	public sealed class AudioListener : Behaviour
	{
		/// <summary>
		/// The volume is only stored here, whereas Unity's listener volume scales all audio output.
		/// </summary>
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
