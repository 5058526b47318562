// Stand-in for UnityEngine.Resources: views from the resources folder are prefabs; an asset type
// is a blank placeholder named after its path (see ViewLoader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static void Reset() { s_Loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			string key = systemTypeInstance.FullName + ":" + path;
			Object cached;
			if (s_Loaded.TryGetValue(key, out cached) && cached) return cached;
			Object asset = LoadUncached(path, systemTypeInstance);
			if (asset != null) s_Loaded[key] = asset;
			return asset;
		}

		static Object LoadUncached(string path, Type type)
		{
			string view = Path.Combine(EngineHost.ResourcesDir, path + ".json");
			bool viewWanted = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (viewWanted && File.Exists(view))
			{
				GameObject prefab = ViewLoader.LoadView(path);
				if (prefab == null) return null;
				if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
				return prefab.GetComponent(type);
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
			// Gives a blank asset named after the path even when no file is there; Unity's
			// Resources.Load returns null for a missing asset.
			return Placeholder(type, path);
		}

		// A blank asset of that type named after its path.
		internal static Object Placeholder(Type type, string path)
		{
			string name = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
			Object asset;
			if (type == typeof(TextAsset))
			{
				string txt = new[] { ".txt", ".json", ".bytes", ".csv", ".xml" }.Select(e => Path.Combine(EngineHost.ResourcesDir, path + e)).FirstOrDefault(File.Exists);
				if (txt == null) return null;
				TextAsset ta = new TextAsset(File.ReadAllText(txt));
				ta.m_Bytes = File.ReadAllBytes(txt);
				asset = ta;
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(2, 2);
			else if (type == typeof(Material)) asset = new Material((Shader)null);
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null && !type.IsValueType && type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).All(c => c.GetParameters().Length > 0)) return null;
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string dir = Path.Combine(EngineHost.ResourcesDir, path);
			List<Object> found = new List<Object>();
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(EngineHost.ResourcesDir, file).Replace('\\', '/');
					Object o = Load(rel.Substring(0, rel.Length - 5), systemTypeInstance);
					if (o != null) found.Add(o);
				}
			}
			else
			{
				Object single = Load(path, systemTypeInstance);
				if (single != null && File.Exists(Path.Combine(EngineHost.ResourcesDir, path + ".json"))) found.Add(single);
			}
			return found.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The load runs at once, and the request is completed before it is returned; in Unity
			// it finishes on a later frame.
			ResourceRequest r = new ResourceRequest();
			r.m_Asset = Load(path, type);
			r.Complete();
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>
		/// Does nothing in this stub; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
