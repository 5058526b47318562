// Stand-in for UnityEngine.Audio: mixers keep their exposed float parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		/// <summary>
		/// Always empty here; Unity returns the mixer's groups that match the path.
		/// </summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
		public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return m_Floats.Remove(name); }
		public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name }; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach) { }
	}
}
