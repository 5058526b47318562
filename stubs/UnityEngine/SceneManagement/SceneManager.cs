// Stand-in for UnityEngine.SceneManagement: scenes by name or build index; a load happens at the
// end of the frame (see EngineHost).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int m_Index;
		internal string m_Name;

		public string name { get { return m_Name ?? ""; } }
		public int buildIndex { get { return m_Index; } }
		public bool isLoaded { get { return m_Index >= 0 && m_Index == EngineHost.ActiveSceneIndex; } }
		public bool IsValid() { return m_Name != null; }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return EngineHost.ActiveSceneIndex >= 0 ? 1 : 0; } }

		public static int sceneCountInBuildSettings { get { return EngineHost.ScenesInBuild.Length; } }

		public static Scene GetActiveScene() { return new Scene { m_Index = EngineHost.ActiveSceneIndex, m_Name = EngineHost.ActiveSceneName }; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		/// <summary>
		/// The mode is ignored, so Additive replaces the scene just as Single does; in Unity,
		/// Additive keeps the scenes already open.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineHost.RequestScene(-1, sceneName); }

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineHost.RequestScene(sceneBuildIndex, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.RequestScene(-1, sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return EngineHost.RequestScene(-1, sceneName); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineHost.RequestScene(sceneBuildIndex, null); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return EngineHost.RequestScene(sceneBuildIndex, null); }

		internal static void RaiseSceneLoaded(Scene scene)
		{
			// Always reports Single, whatever mode was asked for.
			if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
		}
	}

	public static class SceneUtility
	{
		public static int GetBuildIndexByScenePath(string scenePath)
		{
			string n = System.IO.Path.GetFileNameWithoutExtension(scenePath ?? "");
			return Array.IndexOf(EngineHost.ScenesInBuild, n);
		}
	}
}
