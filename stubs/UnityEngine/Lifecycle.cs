// Part of the engine stand-in: Awake/OnEnable/OnDisable/OnDestroy as objects are added,
// activated, enabled and destroyed.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Sends Awake and OnEnable to components as they are added to, enabled in, or activated with
	/// an active object, and sends OnDisable when they are disabled or deactivated. On destruction
	/// it sends OnDestroy and stops coroutines and invokes. Flags on each component keep Awake and
	/// OnEnable from repeating. While s_Suspended is above zero, these paths wait for Activate.
	/// </summary>
	internal static class Lifecycle
	{
		// While above zero (a scene, view or clone being built), added components wait for Activate.
		internal static int s_Suspended;

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset) EngineHost.RegisterBehaviour(mb);
			if (s_Suspended > 0 || !c.m_GameObject.activeInHierarchy) return;
			Wake(c);
		}

		static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				if (!c.IsAlive || c is Transform) return;
				if (!c.m_EngineAwoken) { c.m_EngineAwoken = true; c.OnEngineAwake(); }
				Behaviour b = c as Behaviour;
				if ((b == null || b.m_Enabled) && !c.m_EngineEnabled && c.m_GameObject.activeInHierarchy) { c.m_EngineEnabled = true; c.OnEngineEnable(); }
				return;
			}
			if (!mb.IsAlive) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_EnableSent && mb.IsAlive && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_EnableSent = true;
				Messages.Send(mb, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				if (c.m_EngineEnabled) { c.m_EngineEnabled = false; c.OnEngineDisable(); }
				return;
			}
			if (mb.m_EnableSent)
			{
				mb.m_EnableSent = false;
				Messages.Send(mb, "OnDisable");
			}
		}

		// Sends Awake and OnEnable to what is active in the tree and has not had them.
		internal static void Activate(GameObject root)
		{
			if (s_Suspended > 0) return;
			foreach (GameObject go in Tree(root, true))
			{
				foreach (Component c in go.m_Components.ToArray())
					if (go.activeInHierarchy) Wake(c);
			}
		}

		internal static void ActiveChanged(GameObject root, bool active)
		{
			if (s_Suspended > 0 || root.m_IsAsset) return;
			if (active)
			{
				Activate(root);
				return;
			}
			foreach (GameObject go in Tree(root, false))
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					Sleep(c);
					if (c is MonoBehaviour) Coroutines.Stop((MonoBehaviour)c, co => true);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (s_Suspended > 0 || !b.IsAlive || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled) Wake(b);
			else Sleep(b);
		}

		// The tree under root, parents first; with activeOnly, subtrees switched off by activeSelf are skipped.
		internal static List<GameObject> Tree(GameObject root, bool activeOnly)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(root, activeOnly, list);
			return list;
		}

		static void Collect(GameObject go, bool activeOnly, List<GameObject> list)
		{
			if (activeOnly && !go.m_ActiveSelf) return;
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Collect(child.m_GameObject, activeOnly, list);
		}

		internal static void Destroying(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				Sleep(c);
				if (c.m_EngineAwoken) c.OnEngineDestroy();
				return;
			}
			Sleep(mb);
			if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
			Coroutines.Stop(mb, co => true);
			Invokes.Cancel(mb, null);
		}
	}
}
