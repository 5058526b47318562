// Part of the engine stand-in: Instantiate's copy of an object tree. Components are made anew
// (their constructors and field initialisers run), then the serialized fields are copied, with
// references into the copied tree pointed at the copies, as Unity does; the clone is awoken after.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				// This is a shallow member copy, so arrays, lists and nested objects are shared
				// with the original, unlike Unity, which copies an asset's serialized data into
				// the new instance.
				Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
				copy.NewIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.m_GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			Lifecycle.s_Suspended++;
			try
			{
				clone = CopyTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> kv in map)
					if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
				Transform t = clone.m_Transform;
				if (parent != null)
				{
					t.SetParent(parent, false);
					if (worldPositionStays && !position.HasValue)
					{
						t.position = source.m_Transform.position;
						t.rotation = source.m_Transform.rotation;
					}
				}
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
			}
			finally
			{
				Lifecycle.s_Suspended--;
			}
			if (clone.activeInHierarchy) Lifecycle.Activate(clone);
			return go != null ? (Object)clone : map[comp];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.m_Transform is RectTransform, false);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			copy.m_Transform.CopyLocal(source.m_Transform);
			if (source.m_Transform is RectTransform) ((RectTransform)copy.m_Transform).CopyRect((RectTransform)source.m_Transform);
			map[source.m_Transform] = copy.m_Transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || !c.IsAlive) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.m_GameObject = copy;
				copy.m_Components.Add(made);
				Behaviour b = made as Behaviour;
				if (b != null) b.m_Enabled = ((Behaviour)c).m_Enabled;
				Lifecycle.Added(made);
				map[c] = made;
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				if (!child.IsAlive) continue;
				GameObject childCopy = CopyTree(child.m_GameObject, map);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			EngineHost.RootsChanged();
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialization.Fields(from.GetType()))
			{
				object v = f.GetValue(from);
				bool ok;
				object copied = CopyValue(v, f.FieldType, map, 0, out ok);
				if (ok) f.SetValue(to, copied);
			}
		}

		static object CopyValue(object v, Type fieldType, Dictionary<Object, Object> map, int depth, out bool ok)
		{
			ok = true;
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Delegate) { ok = false; return null; }
			if (v is UnityEventBase)
			{
				UnityEventBase e = (UnityEventBase)Activator.CreateInstance(t, true);
				foreach (PersistentCall call in ((UnityEventBase)v).m_PersistentCalls)
				{
					Object target, objectArgument;
					e.m_PersistentCalls.Add(new PersistentCall { target = call.target != null && map.TryGetValue(call.target, out target) ? target : call.target, method = call.method, argument = call.argument,
						objectArgument = call.objectArgument != null && map.TryGetValue(call.objectArgument, out objectArgument) ? objectArgument : call.objectArgument, state = call.state });
				}
				return e;
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					bool itemOk;
					copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1, out itemOk), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				Type e = t.GetGenericArguments()[0];
				foreach (object item in (IList)v)
				{
					bool itemOk;
					list.Add(CopyValue(item, e, map, depth + 1, out itemOk));
				}
				return list;
			}
			if (t.IsValueType)
			{
				if (Serialization.IsEngineType(t) || t.IsPrimitive) return v;
				object boxed = Activator.CreateInstance(t);
				CopyFields(v, boxed, map);
				return boxed;
			}
			if (depth < 8 && Serialization.IsSerializableType(t))
			{
				object copy = Serialization.NewDefault(t);
				if (copy == null) { ok = false; return null; }
				CopyFields(v, copy, map);
				return copy;
			}
			ok = false;
			return null;
		}
	}
}
