// Stand-in for UnityEngine.Animator: keeps its parameters and the state last played.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_NormalizedTime;
		internal float m_Length;

		public bool IsName(string name) { return Animator.StringToHash(name) == m_Name; }
		public int shortNameHash { get { return m_Name; } }
		public int fullPathHash { get { return m_Name; } }
		[System.Obsolete] public int nameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		internal readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		internal int m_State;
		internal string m_StateName;
		internal float m_StateTime;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }
		public bool isInitialized { get { return true; } }
		public int layerCount { get { return 1; } }

		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_StateName = stateName;
			m_State = StringToHash(stateName);
			m_StateTime = normalizedTime;
		}
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_StateName = null;
			m_State = stateNameHash;
			m_StateTime = normalizedTime;
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
		public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Parameters[id] = true; }
		public void ResetTrigger(string name) { m_Parameters[StringToHash(name)] = false; }
		public void ResetTrigger(int id) { m_Parameters[id] = false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = m_StateTime, m_Length = 1f };
		}

		public bool IsInTransition(int layerIndex) { return false; }
		public void Rebind() { }
		public void Update(float deltaTime) { }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public string stringParameter { get; set; }
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
	}
}
