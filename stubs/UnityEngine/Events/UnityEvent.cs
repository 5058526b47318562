// Stand-in for UnityEngine.Events: events with persistent calls (those a view or scene sets: a
// target object, a method of its by name, an optional argument), then runtime listeners, invoked
// in the order added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2
	}

	// One call that a view or scene sets: "target" (an object; a component's game object's
	// MonoBehaviours are asked in turn), "method" by name, "argument" for a method that takes one,
	// or "objectArgument" (an object; a game object gives its component of the parameter's type).
	[Serializable]
	public sealed class PersistentCall
	{
		public Object target;
		public string method;
		public string argument;
		public Object objectArgument;
		public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		public void SetPersistentListenerState(int index, UnityEventCallState state) { m_PersistentCalls[index].state = state; }

		// Runs the persistent calls; the event's own arguments go to a method that takes them when no argument is set.
		internal void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.state == UnityEventCallState.Off || call.target == null || string.IsNullOrEmpty(call.method)) continue;
				GameObject go = call.target as GameObject ?? (call.target is Component ? ((Component)call.target).gameObject : null);
				IEnumerable<object> targets = go != null && !(call.target is MonoBehaviour) ? go.GetComponents<MonoBehaviour>() : new object[] { call.target };
				foreach (object target in targets)
				{
					MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(x => x.Name == call.method).OrderBy(x => x.GetParameters().Length == (call.argument != null || call.objectArgument != null ? 1 : args.Length) ? 0 : 1).FirstOrDefault();
					if (m == null) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] values = ps.Length == 0 ? new object[0]
						: call.objectArgument != null ? new object[] { call.objectArgument is GameObject && typeof(Component).IsAssignableFrom(ps[0].ParameterType) ? ((GameObject)call.objectArgument).GetComponent(ps[0].ParameterType) : call.objectArgument }
						: call.argument != null ? new object[] { Convert.ChangeType(call.argument, ps[0].ParameterType, CultureInfo.InvariantCulture) }
						: ps.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
					try
					{
						m.Invoke(target, values);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException);
					}
					break;
				}
			}
		}

		internal void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }

		internal void RemoveDelegate(Delegate d)
		{
			int i = m_Listeners.FindLastIndex(l => l.Equals(d));
			if (i >= 0) m_Listeners.RemoveAt(i);
		}


		// The number of runtime listeners (a stand-in helper for tests and the host).
		internal int ListenerCount { get { return m_Listeners.Count; } }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate d in m_Listeners.ToArray())
			{
				try
				{
					((UnityAction)d)();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (Delegate d in m_Listeners.ToArray())
			{
				try
				{
					((UnityAction<T0>)d)(arg0);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokePersistent(arg0, arg1);
			foreach (Delegate d in m_Listeners.ToArray())
			{
				try
				{
					((UnityAction<T0, T1>)d)(arg0, arg1);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			InvokePersistent(arg0, arg1, arg2);
			foreach (Delegate d in m_Listeners.ToArray())
			{
				try
				{
					((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
