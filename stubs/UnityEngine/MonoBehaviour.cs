// Stand-in for UnityEngine.MonoBehaviour: coroutines, Invoke/InvokeRepeating, and the state of the
// messages that the engine sends by name (see Lifecycle and EngineHost).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_EnableSent;

		[NonSerialized] public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!CanRunCoroutines()) return null;
			return Coroutines.Start(this, routine, null);
		}

		[Obsolete]
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (!CanRunCoroutines()) return null;
			IEnumerator routine = Messages.Invoke(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		bool CanRunCoroutines()
		{
			if (IsAlive && m_GameObject.activeInHierarchy) return true;
			Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Root == routine); }

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }

		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
		#endregion

		#region Invoke
		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Invokes.Cancel(this, null); }

		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }

		public bool IsInvoking() { return Invokes.IsInvoking(this, null); }

		public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
		#endregion
	}
}
