// Part of the engine stand-in: calls a MonoBehaviour's message by name by reflection, the way Unity
// does (private methods too, the most derived one), and logs what a message throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsAbstract && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			}
			found = list.ToArray();
			s_Cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }

		// The parameter type of the message the target has under that name (void for none), or null.
		internal static Type ParameterType(MonoBehaviour target, string name)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0) return null;
			ParameterInfo[] ps = methods[0].GetParameters();
			return ps.Length == 0 ? typeof(void) : ps[0].ParameterType;
		}

		// Calls the message; a returned IEnumerator is returned to the caller when asked for, else run as a coroutine.
		internal static object Invoke(MonoBehaviour target, string name, object value, bool returnEnumerator)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0) return null;
			MethodInfo method = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) { method = m; break; }
			}
			if (method == null) method = methods[0];
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new object[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
			object result;
			try
			{
				result = method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e, target);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !returnEnumerator)
			{
				if (target.IsAlive && target.gameObject.activeInHierarchy) Coroutines.Start(target, routine, name);
				return null;
			}
			return result;
		}

		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			if (!Has(target, name)) return false;
			Invoke(target, name, value, false);
			return true;
		}

		internal static void Send(MonoBehaviour target, string name) { Send(target, name, null); }
	}
}
