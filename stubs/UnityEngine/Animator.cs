// Stand-in for UnityEngine.Animator: keeps its parameters and its current state, which runs on the
// frame loop's time. No controller asset is read; a view describes the states on the Animator:
//   { "type": "Animator", "fields": {
//       "defaultState": "Idle",
//       "states": [ { "name": "Open", "length": 0.5, "loop": false, "next": "Idle",
//                     "conditions": ["open", "!closed"],
//                     "events": [ { "time": 0.5, "function": "OnOpened", "stringParameter": "x" } ],
//                     "behaviours": ["AttackAnimationStateBehavior"] } ] } }
// A state not described lasts one second, has no events and does not loop. Play, CrossFade and a
// met condition start a state; a trigger that no state names starts the state of its own name.
// Conditions are trigger or bool parameters ("!name": the bool is false); the first described
// state whose conditions all hold is entered when it is not the current one (a trigger is used
// up by it). An event fires (by SendMessage to the object's MonoBehaviours) when the state's time
// passes its time (default: the state's length). A state that does not loop ends after its length:
// its behaviours get OnStateExit and "next", if given, starts. Behaviours get OnStateEnter on entry
// and OnStateUpdate each frame.
using System;
using System.Collections.Generic;
using System.Linq;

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
		internal bool m_Loop;

		public bool IsName(string name)
		{
			if (name != null && name.StartsWith(Animator.BaseLayer, StringComparison.Ordinal)) name = name.Substring(Animator.BaseLayer.Length);
			return Animator.StringToHash(name) == m_Name;
		}

		public int shortNameHash { get { return m_Name; } }
		/// <summary>
		/// Same as shortNameHash in this stub; in Unity the full path hash also covers the layer,
		/// as in "Base Layer.Idle".
		/// </summary>
		public int fullPathHash { get { return m_Name; } }
		[Obsolete] public int nameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		/// <summary>
		/// Always 1 here, while Unity reports the state's own speed; IsTag is always false, since
		/// no state carries tags.
		/// </summary>
		public float speed { get { return 1f; } }
		public bool loop { get { return m_Loop; } }
		public bool IsTag(string tag) { return false; }
	}

	// The stand-in's description of an animator state, given by a view (see the top of this file).
	[Serializable]
	public sealed class AnimatorStateSpec
	{
		public string name;
		public float length = 1f;
		public bool loop;
		public string next;
		public string[] conditions = new string[0];
		public AnimatorEventSpec[] events = new AnimatorEventSpec[0];
		public string[] behaviours = new string[0];
	}

	[Serializable]
	public sealed class AnimatorEventSpec
	{
		public float time = -1f;
		public string function;
		public string stringParameter;
		public int intParameter;
		public float floatParameter;
	}

	public class Animator : Behaviour
	{
		internal const string BaseLayer = "Base Layer.";

		static readonly List<Animator> s_Live = new List<Animator>();
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

		internal string defaultState;
		internal AnimatorStateSpec[] states = new AnimatorStateSpec[0];

		[NonSerialized] internal readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		[NonSerialized] internal int m_State;
		[NonSerialized] internal string m_StateName;
		[NonSerialized] internal float m_StateTime;
		[NonSerialized] AnimatorStateSpec m_Spec;
		[NonSerialized] float m_EventsUpTo;
		[NonSerialized] bool m_Ended;
		[NonSerialized] bool m_HasState;
		[NonSerialized] Dictionary<string, StateMachineBehaviour[]> m_Behaviours;
		[NonSerialized] readonly List<int> m_Triggers = new List<int>();

		static Animator()
		{
			EngineHost.AfterUpdate += () =>
			{
				foreach (Animator a in s_Live.ToArray())
				{
					if (!a.isActiveAndEnabled) continue;
					// AnimatePhysics gets no physics-step timing here: such an animator also ticks
					// once per frame on scaled time, while Unity steps it with the physics loop.
					a.Tick((a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.speed);
				}
			};
			EngineHost.ResetAll += s_Live.Clear;
		}

		public float speed { get; set; } = 1f;
		/// <summary>
		/// Only stored: no controller asset is read, so assigning one changes no states, unlike
		/// Unity.
		/// </summary>
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		/// <summary>
		/// cullingMode and applyRootMotion are only stored: the animator ticks whether or not it is
		/// visible, and it moves no transform.
		/// </summary>
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }
		/// <summary>
		/// Fixed values: there is one layer only, and the animator counts as initialised from the
		/// start.
		/// </summary>
		public bool isInitialized { get { return true; } }
		public int layerCount { get { return 1; } }

		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			int hash = (int)h;
			lock (s_Names) s_Names[hash] = name;
			return hash;
		}

		internal override void OnEngineAwake() { s_Live.Add(this); }

		internal override void OnEngineEnable()
		{
			if (!string.IsNullOrEmpty(defaultState)) Enter(StringToHash(defaultState), 0f);
		}

		internal override void OnEngineDestroy() { s_Live.Remove(this); }

		#region States
		AnimatorStateSpec Spec(int hash)
		{
			foreach (AnimatorStateSpec s in states ?? new AnimatorStateSpec[0])
				if (s != null && StringToHash(s.name) == hash) return s;
			return null;
		}

		float Length { get { return m_Spec != null && m_Spec.length > 0f ? m_Spec.length : 1f; } }

		AnimatorStateInfo Info()
		{
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = m_StateTime / Length, m_Length = Length, m_Loop = m_Spec != null && m_Spec.loop };
		}

		StateMachineBehaviour[] Behaviours(AnimatorStateSpec spec)
		{
			if (spec == null || spec.behaviours == null || spec.behaviours.Length == 0) return new StateMachineBehaviour[0];
			if (m_Behaviours == null) m_Behaviours = new Dictionary<string, StateMachineBehaviour[]>();
			StateMachineBehaviour[] made;
			if (m_Behaviours.TryGetValue(spec.name, out made)) return made;
			List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
			foreach (string typeName in spec.behaviours)
			{
				Type t = ViewLoader.FindType(typeName, typeof(StateMachineBehaviour));
				if (t == null) { Debug.LogError("Animator " + name + ": no StateMachineBehaviour '" + typeName + "'"); continue; }
				StateMachineBehaviour b = (StateMachineBehaviour)ScriptableObject.CreateInstance(t);
				Serialization.FillDefaults(b);
				list.Add(b);
			}
			made = list.ToArray();
			m_Behaviours[spec.name] = made;
			return made;
		}

		void Exit()
		{
			if (!m_HasState || m_Ended) return;
			m_Ended = true;
			AnimatorStateInfo info = Info();
			foreach (StateMachineBehaviour b in Behaviours(m_Spec))
			{
				try { b.OnStateExit(this, info, 0); }
				catch (Exception e) { Debug.LogException(e, this); }
			}
		}

		void Enter(int hash, float normalizedTime)
		{
			Exit();
			m_State = hash;
			lock (s_Names) s_Names.TryGetValue(hash, out m_StateName);
			m_Spec = Spec(hash);
			m_HasState = true;
			m_Ended = false;
			m_StateTime = normalizedTime * Length;
			m_EventsUpTo = m_StateTime > 0f ? m_StateTime : -1f;
			AnimatorStateInfo info = Info();
			foreach (StateMachineBehaviour b in Behaviours(m_Spec))
			{
				try { b.OnStateEnter(this, info, 0); }
				catch (Exception e) { Debug.LogException(e, this); }
			}
		}

		bool Holds(string condition)
		{
			bool negated = condition.StartsWith("!", StringComparison.Ordinal);
			object v;
			bool set = m_Parameters.TryGetValue(StringToHash(negated ? condition.Substring(1) : condition), out v) && v is bool && (bool)v;
			return negated ? !set : set;
		}

		// Enters the first described state whose conditions hold, else a state named after a set trigger.
		void Transition()
		{
			foreach (AnimatorStateSpec s in states ?? new AnimatorStateSpec[0])
			{
				if (s == null || s.conditions == null || s.conditions.Length == 0 || !s.conditions.All(Holds)) continue;
				int hash = StringToHash(s.name);
				bool usesTrigger = false;
				foreach (string c in s.conditions)
				{
					int id = StringToHash(c.TrimStart('!'));
					if (m_Triggers.Remove(id)) { m_Parameters[id] = false; usesTrigger = true; }
				}
				if (hash == m_State && m_HasState && !usesTrigger) continue;
				Enter(hash, 0f);
				return;
			}
			foreach (int trigger in m_Triggers.ToArray())
			{
				object v;
				if (!m_Parameters.TryGetValue(trigger, out v) || !(v is bool) || !(bool)v) { m_Triggers.Remove(trigger); continue; }
				if ((states ?? new AnimatorStateSpec[0]).Any(s => s != null && s.conditions != null && s.conditions.Any(c => StringToHash(c.TrimStart('!')) == trigger))) continue;
				m_Triggers.Remove(trigger);
				m_Parameters[trigger] = false;
				Enter(trigger, 0f);
				return;
			}
		}

		void Tick(float dt)
		{
			Transition();
			if (!m_HasState) return;
			m_StateTime += dt;
			AnimatorStateSpec spec = m_Spec;
			int state = m_State;
			float length = Length;
			bool loop = spec != null && spec.loop;
			if (spec != null && spec.events != null && spec.events.Length > 0)
			{
				float upTo = loop ? m_StateTime : Math.Min(m_StateTime, length);
				for (int guard = 0; guard < 1000 && m_EventsUpTo < upTo; guard++)
				{
					float cycle = loop ? (float)Math.Floor(Math.Max(m_EventsUpTo, 0f) / length) * length : 0f;
					float next = float.MaxValue;
					AnimatorEventSpec due = null;
					foreach (AnimatorEventSpec e in spec.events)
					{
						float at = cycle + (e.time < 0f ? length : Math.Min(e.time, length));
						if (at <= m_EventsUpTo) at += loop ? length : float.MaxValue;
						if (at < next) { next = at; due = e; }
					}
					if (due == null || next > upTo) { m_EventsUpTo = upTo; break; }
					m_EventsUpTo = next;
					Fire(due, spec.name);
					if (m_State != state || !IsAlive) return;
				}
			}
			AnimatorStateInfo info = Info();
			if (!m_Ended)
				foreach (StateMachineBehaviour b in Behaviours(spec))
				{
					try { b.OnStateUpdate(this, info, 0); }
					catch (Exception e) { Debug.LogException(e, this); }
				}
			if (loop || m_Ended || m_State != state || m_StateTime < length) return;
			Exit();
			if (spec != null && !string.IsNullOrEmpty(spec.next)) Enter(StringToHash(spec.next), 0f);
		}

		void Fire(AnimatorEventSpec e, string clip)
		{
			if (string.IsNullOrEmpty(e.function)) return;
			bool received = false;
			foreach (Component c in gameObject.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.IsAlive) continue;
				Type p = Messages.ParameterType(mb, e.function);
				if (p == null) continue;
				object value = null;
				if (p == typeof(string)) value = e.stringParameter ?? "";
				else if (p == typeof(int)) value = e.intParameter;
				else if (p == typeof(float)) value = e.floatParameter;
				else if (p == typeof(AnimationEvent)) value = new AnimationEvent { functionName = e.function, time = e.time, stringParameter = e.stringParameter, intParameter = e.intParameter, floatParameter = e.floatParameter };
				Messages.Send(mb, e.function, value);
				received = true;
			}
			if (!received) Debug.LogError("'" + name + "' AnimationEvent '" + e.function + "' on animation '" + clip + "' has no receiver! Are you missing a component?");
		}
		#endregion

		#region Play
		/// <summary>
		/// The layer argument is ignored in every overload, since the stub has a single layer.
		/// </summary>
		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

		// Without a time, a state already playing goes on; with one, it starts from there.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (m_HasState && m_State == stateNameHash) return;
				normalizedTime = 0f;
			}
			Enter(stateNameHash, normalizedTime);
		}

		/// <summary>
		/// The transition duration is ignored: the state is entered at once, as Play does, where
		/// Unity blends over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		#endregion

		#region Parameters
		/// <summary>
		/// Any parameter name is accepted and stored, since no controller declares parameters;
		/// Unity warns when the controller has no such parameter.
		/// </summary>
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

		public void SetTrigger(int id)
		{
			m_Parameters[id] = true;
			if (!m_Triggers.Contains(id)) m_Triggers.Add(id);
		}

		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

		public void ResetTrigger(int id)
		{
			m_Parameters[id] = false;
			m_Triggers.Remove(id);
		}
		#endregion

		/// <summary>
		/// The layer index is ignored: the single layer's state is returned for any index.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(); }

		/// <summary>
		/// Always false, since CrossFade switches states at once with no blend.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }
		/// <summary>
		/// Does nothing here; Unity rebinds the animated properties and transforms.
		/// </summary>
		public void Rebind() { }

		// Runs the animator by deltaTime at once, as a frame would.
		public void Update(float deltaTime) { Tick(deltaTime); }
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
