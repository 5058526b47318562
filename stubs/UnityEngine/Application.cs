// Stand-in for UnityEngine.Application: an Android player whose data folder the host sets.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

	public static class Application
	{
		/// <summary>
		/// The persistent, data and cache paths are all the one folder the host sets, where Unity
		/// gives each its own.
		/// </summary>
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string dataPath { get { return EngineHost.DataPath; } }
		public static string temporaryCachePath { get { return EngineHost.DataPath; } }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(EngineHost.DataPath, "StreamingAssets"); } }

		/// <summary>
		/// Fixed: always an Android player outside the editor, whatever machine runs the host.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "london";
		public static string companyName { get; set; } = "";
		public static string identifier { get; set; } = "com.london.game";
		public static string bundleIdentifier { get { return identifier; } }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }

		public static event Action<string, string, LogType> logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}

		/// <summary>
		/// Only logs the URL; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// <summary>
		/// Does not end the process as Unity does on a device; it logs and leaves stopping to the
		/// host.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); QuitRequested = true; }

		// Set by Quit; the host stops its loop on it.
		public static bool QuitRequested { get; internal set; }

		#region Levels
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index) { EngineHost.RequestScene(index, null); }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) { EngineHost.RequestScene(-1, name); }

		[Obsolete("Use SceneManager.LoadSceneAsync")]
		public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.RequestScene(index, null); }

		[Obsolete("Use SceneManager.LoadSceneAsync")]
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestScene(-1, levelName); }

		[Obsolete("Use SceneManager")]
		public static int loadedLevel { get { return EngineHost.ActiveSceneIndex; } }

		[Obsolete("Use SceneManager")]
		public static string loadedLevelName { get { return EngineHost.ActiveSceneName; } }

		[Obsolete("Use SceneManager.sceneCountInBuildSettings")]
		public static int levelCount { get { return EngineHost.ScenesInBuild.Length; } }

		public static bool CanStreamedLevelBeLoaded(string levelName) { return Array.IndexOf(EngineHost.ScenesInBuild, levelName) >= 0 && levelName != ""; }

		public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < EngineHost.ScenesInBuild.Length && EngineHost.ScenesInBuild[levelIndex] != ""; }
		#endregion
	}
}
