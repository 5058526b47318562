// The engine stand-in's own API (not Unity's), used by the host and the tests: set-up, the frame
// loop with simulated time, scene loading, and the registry of live objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static List<GameObject> s_Roots;
		static Func<string, IList<Type[]>> s_SceneRoots;
		static string[] s_ScenesInBuild = new string[0];
		static int s_PendingScene = -1;
		static string s_PendingSceneName;
		static AsyncOperation s_PendingOperation;
		static bool s_QuitSent;

		public static string DataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "engine-data");
		public static string ResourcesDir { get; private set; } = "Resources";
		public static IDictionary<string, string> HostMap { get; private set; } = new Dictionary<string, string>();

		// Raised with a new scene's name and root objects (one for each non-empty list of types), before
		// their fields are wired and they wake up: the host names, tags and sets them as a scene file would.
		public static event Action<string, IList<GameObject>> SceneRootsCreated;

		// Sets a field of a scene object from a JSON value written as in a view's "fields".
		public static void SetField(Component component, string field, string json) { ViewLoader.SetField(component, field, json); }

		// Hooks for the other parts of the stand-in (physics, animators...).
		internal static event Action FixedStep;
		internal static event Action AfterUpdate;
		internal static event Action ResetAll;
		internal static event Action FrameStart;

		internal static string[] ScenesInBuild { get { return s_ScenesInBuild; } }
		internal static int ActiveSceneIndex = -1;
		internal static string ActiveSceneName = "";

		public static void Init(string dataPath, string resourcesDir, IDictionary<string, string> hostMap, string[] scenesInBuild, Func<string, IList<Type[]>> sceneRoots)
		{
			DataPath = dataPath;
			ResourcesDir = resourcesDir;
			HostMap = hostMap ?? new Dictionary<string, string>();
			s_ScenesInBuild = scenesInBuild ?? new string[0];
			s_SceneRoots = sceneRoots;
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
		}

		// Every live root GameObject (scene and DontDestroyOnLoad).
		public static IList<GameObject> Roots { get { return RootObjects().ToList(); } }

		// One frame with a fixed delta: fixed updates, Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.
		public static void Frame()
		{
			Time.Advance();
			if (FrameStart != null) FrameStart();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				Messages.Send(mb, "Start");
			}
			Time.inFixedTimeStep = true;
			float frameDelta = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Call("FixedUpdate", false);
				if (FixedStep != null) FixedStep();
				Coroutines.Resume(Coroutines.Phase.FixedUpdate);
			}
			Time.inFixedTimeStep = false;
			Time.deltaTime = frameDelta;
			Call("Update", true);
			Invokes.Run();
			Coroutines.Resume(Coroutines.Phase.Update);
			if (AfterUpdate != null) AfterUpdate();
			Call("LateUpdate", true);
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			RunDestroys();
			Input.EndFrame();
			if (s_PendingScene >= 0 || s_PendingSceneName != null) LoadPendingScene();
			if (Application.QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				Send("OnApplicationQuit", null);
			}
		}

		// Sends OnApplicationPause(paused) to every live MonoBehaviour, as when the app goes to the background and back.
		public static void Pause(bool paused) { Send("OnApplicationPause", paused); }

		static void Send(string message, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.IsAlive && mb.m_GameObject.activeInHierarchy) Messages.Send(mb, message, value);
		}

		// Runs frames for that much simulated (unscaled) time.
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Time.FrameDelta));
			for (int i = 0; i < frames; i++) Frame();
		}

		// Destroys everything and resets time, the prefs cache and scenes.
		public static void Reset()
		{
			// An OnDestroy may create an object (a singleton it asks for): it goes in the next pass.
			for (int pass = 0; pass < 4 && RootObjects().Any(); pass++)
				foreach (GameObject go in RootObjects().ToArray()) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Destroys.Clear();
			s_Roots = null;
			Coroutines.Reset();
			Invokes.Reset();
			Time.Reset();
			PlayerPrefs.Load();
			Resources.Reset();
			s_PendingScene = -1;
			s_PendingSceneName = null;
			s_PendingOperation = null;
			s_QuitSent = false;
			Application.QuitRequested = false;
			ActiveSceneIndex = -1;
			ActiveSceneName = "";
			if (ResetAll != null) ResetAll();
		}

		static void Call(string message, bool startedOnly)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (startedOnly && !mb.m_Started) continue;
				if (!mb.isActiveAndEnabled || !Messages.Has(mb, message)) continue;
				Messages.Send(mb, message);
			}
		}

		#region Registry
		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
			s_Roots = null;
		}

		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static void RootsChanged() { s_Roots = null; }

		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.ToArray(); }

		internal static IEnumerable<MonoBehaviour> Behaviours() { return s_Behaviours.ToArray(); }

		internal static List<GameObject> RootObjects()
		{
			if (s_Roots == null) s_Roots = s_Objects.Where(go => (object)go.m_Transform.m_Parent == null).ToList();
			return s_Roots;
		}

		internal static int RootIndex(GameObject go) { return RootObjects().IndexOf(go); }

		internal static void SetAssetTree(GameObject root, bool asset)
		{
			foreach (GameObject go in Lifecycle.Tree(root, false))
			{
				if (go.m_IsAsset == asset) continue;
				go.m_IsAsset = asset;
				if (asset)
				{
					s_Objects.Remove(go);
					foreach (Component c in go.m_Components) if (c is MonoBehaviour) s_Behaviours.Remove((MonoBehaviour)c);
				}
				else
				{
					s_Objects.Add(go);
					foreach (Component c in go.m_Components) if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
				}
			}
			s_Roots = null;
		}
		#endregion

		#region Destruction
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<KeyValuePair<Object, float>> due = s_Destroys.Where(d => d.Value <= Time.time).ToList();
				if (due.Count == 0) return;
				foreach (KeyValuePair<Object, float> d in due) s_Destroys.Remove(d);
				foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = Lifecycle.Tree(go, false);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						Lifecycle.Destroying(c);
				foreach (GameObject g in tree)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components)
					{
						c.m_Destroyed = true;
						if (c is MonoBehaviour) s_Behaviours.Remove((MonoBehaviour)c);
					}
					s_Objects.Remove(g);
				}
				Transform parent = go.m_Transform.m_Parent;
				if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
				s_Roots = null;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// A Transform is left in place without a message; Unity refuses to destroy it and
				// logs an error.
				if (comp is Transform) return;
				Lifecycle.Destroying(comp);
				comp.m_Destroyed = true;
				if ((object)comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
				if (comp is MonoBehaviour) s_Behaviours.Remove((MonoBehaviour)comp);
				return;
			}
			obj.m_Destroyed = true;
		}
		#endregion

		#region Scenes
		internal static AsyncOperation RequestScene(int index, string name)
		{
			if (name != null)
			{
				index = Array.IndexOf(s_ScenesInBuild, name);
			}
			else if (index >= 0 && index < s_ScenesInBuild.Length && s_ScenesInBuild[index] != "")
			{
				name = s_ScenesInBuild[index];
			}
			if (name == null || index < 0)
			{
				Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			s_PendingScene = index;
			s_PendingSceneName = name;
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		static void LoadPendingScene()
		{
			int index = s_PendingScene;
			string name = s_PendingSceneName;
			AsyncOperation op = s_PendingOperation;
			s_PendingScene = -1;
			s_PendingSceneName = null;
			s_PendingOperation = null;

			foreach (GameObject root in RootObjects().ToArray())
				if (!root.m_DontDestroyOnLoad) DestroyNow(root);
			RunDestroys();

			bool first = ActiveSceneIndex < 0;
			ActiveSceneIndex = index;
			ActiveSceneName = name;
			Time.LevelLoadTime = Time.time;
			IList<Type[]> roots = s_SceneRoots != null ? s_SceneRoots(name) : null;
			List<GameObject> created = new List<GameObject>();
			Lifecycle.s_Suspended++;
			try
			{
				if (roots != null)
					foreach (Type[] types in roots)
						if (types != null && types.Length > 0) created.Add(ViewLoader.CreateSceneRoot(types));
				if (SceneRootsCreated != null) SceneRootsCreated(name, created);
				ViewLoader.WireScene(created);
			}
			finally
			{
				Lifecycle.s_Suspended--;
			}
			foreach (GameObject go in created)
				if (go.IsAlive) Lifecycle.Activate(go);
			// The operation completes within the frame that loads the scene; a Unity load
			// operation reports progress over frames and can hold activation back.
			if (op != null) op.Complete();
			// As in Unity, the first scene that the player loads gets no OnLevelWasLoaded.
			if (!first) Send("OnLevelWasLoaded", index);
			SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene());
		}
		#endregion
	}
}
