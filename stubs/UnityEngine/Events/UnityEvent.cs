// Stand-in for UnityEngine.Events: events with runtime listeners, invoked in the order added.
using System;
using System.Collections.Generic;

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

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		public int GetPersistentEventCount() { return 0; }

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		public void SetPersistentListenerState(int index, UnityEventCallState state) { }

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
