// Part of the engine stand-in: which fields Unity serializes, and the values its serializer gives
// fields that nothing set (an empty list or array, "" for a string, a new serializable object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// The serialized instance fields of a type, base classes first. For the engine's own types,
		// every field not marked [NonSerialized] is state to keep.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (s_Fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!engine && !IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_Fields[type] = found;
			return found;
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializableType(Type t)
		{
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSerializableType(e);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(UnityEventBase).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t)) return false;
			if (IsEngineType(t) && t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(object) && !t.Namespace.StartsWithOrdinal("System");
		}

		static bool StartsWithOrdinal(this string s, string prefix) { return s != null && s.StartsWith(prefix, StringComparison.Ordinal); }

		internal static bool IsReferenceField(Type t) { return typeof(Object).IsAssignableFrom(t); }

		// Gives unset serialized fields what Unity's serializer gives them.
		internal static void FillDefaults(object target, int depth = 0)
		{
			if (target == null || depth > 8 || IsEngineType(target.GetType())) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				if (typeof(Object).IsAssignableFrom(t) || IsEngineType(f.DeclaringType)) continue;
				object v = f.GetValue(target);
				if (v != null)
				{
					if (!t.IsValueType && !(v is string) && !(v is IList) && !(v is UnityEventBase)) FillDefaults(v, depth + 1);
					continue;
				}
				object created = NewDefault(t);
				if (created == null) continue;
				f.SetValue(target, created);
				if (!(created is string) && !(created is IList)) FillDefaults(created, depth + 1);
			}
		}

		internal static object NewDefault(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsAbstract || t.IsInterface) return null;
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor == null) return null;
			try
			{
				return ctor.Invoke(null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
