// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield when
// started, then resumes in the frame loop's phases (after FixedUpdate, after Update, at the end of
// the frame) by what it yielded. Nested IEnumerators and Coroutines are waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_WaitFrame;
		internal Coroutines.Phase m_WaitPhase;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil;

		public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		internal Action m_OnComplete;

		public bool isDone { get { return m_IsDone; } }

		public float progress { get { return m_IsDone ? 1f : m_Progress; } }

		public int priority { get; set; }

		/// <summary>
		/// LoadPendingScene completes the operation without reading this flag, so false holds
		/// nothing back here. In Unity, false keeps the scene from activating and progress stops at
		/// 0.9.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		/// <summary>
		/// A handler added after Complete is never called in this stub. Unity calls a handler at
		/// once when it is added to an operation that is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			m_IsDone = true;
			m_Progress = 1f;
			if (m_OnComplete != null) m_OnComplete();
			if (completed != null) completed(this);
		}
	}

	internal static class Coroutines
	{
		internal enum Phase { FixedUpdate = 0, Update = 1, EndOfFrame = 2 }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static Phase s_CurrentPhase = Phase.Update;

		internal static void Reset() { s_Running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_Owner == (object)owner && which(co)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Running.Remove(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction))
				{
					co.m_Stack.Push((IEnumerator)y);
					continue;
				}
				Coroutine inner = y as Coroutine;
				if (inner != null && inner.m_Done) continue;
				co.m_Wait = y;
				co.m_WaitFrame = Time.frameCount;
				co.m_WaitPhase = s_CurrentPhase;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) co.m_WaitUntil = Time.time + wfs.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			bool later = Time.frameCount > co.m_WaitFrame || (phase > co.m_WaitPhase && co.m_Wait is WaitForEndOfFrame);
			object y = co.m_Wait;
			if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame && later;
			if (y is WaitForFixedUpdate) return phase == Phase.FixedUpdate && later;
			if (phase != Phase.Update) return false;
			if (y is Coroutine) return ((Coroutine)y).m_Done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (!later) return false;
			if (y is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			s_CurrentPhase = phase;
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done) continue;
				if (!co.m_Owner.IsAlive || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); continue; }
				bool ready;
				try
				{
					ready = Ready(co, phase);
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					Finish(co);
					continue;
				}
				if (ready) Step(co);
			}
			s_CurrentPhase = Phase.Update;
		}
	}

	internal static class Invokes
	{
		sealed class Entry
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
			internal float rate;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Reset() { s_Entries.Clear(); }

		internal static void Add(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_Entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, rate = rate });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			s_Entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Entries.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (!s_Entries.Contains(e)) continue;
				if (!e.owner.IsAlive) { s_Entries.Remove(e); continue; }
				if (Time.time < e.time) continue;
				if (e.rate > 0f) e.time += e.rate;
				else s_Entries.Remove(e);
				if (!Messages.Send(e.owner, e.method, null))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
			}
		}
	}
}
