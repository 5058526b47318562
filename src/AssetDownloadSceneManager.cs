using System.Collections;
using UnityEngine;

/// <summary>
/// The script of the PreGameLoader scene, where every start and restart begins: it fetches and
/// applies the remote config, makes the network layer ready and goes on to the GameLoader scene.
/// It stays across scenes so the name a new player enters (userName) reaches the loader.
/// </summary>
public class AssetDownloadSceneManager : Singleton<AssetDownloadSceneManager>
{
	public string userName;

	/// <summary>
	/// Seconds to wait for the remote config before going on with the built-in settings.
	/// </summary>
	public float configTimeout = 10f;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if (_instance != this)
		{
			return;
		}
		StartCoroutine(PrepareGame());
	}

	void OnLevelWasLoaded(int level)
	{
		if (_instance == this && Application.loadedLevelName == AppConfig.Scenes.ScenePreGameLoader.ToString())
		{
			StartCoroutine(PrepareGame());
		}
	}

	private IEnumerator PrepareGame()
	{
		yield return StartCoroutine(ApplyRemoteConfig());

		Singleton<NetworkUIManager>.Instance.Init();
		Singleton<NetworkManager>.Instance.StandbyForNewRequest();

		SceneManager.Instance.SwitchScene(AppConfig.Scenes.GameLoader, false);
	}

	/// <summary>
	/// Keeps the built-in settings when the config cannot be fetched or read.
	/// </summary>
	private IEnumerator ApplyRemoteConfig()
	{
		string configUrl = AppConfig.ConfigUrl;
		WWW www = new WWW(configUrl);

		float startTime = Time.realtimeSinceStartup;
		while (!www.isDone && Time.realtimeSinceStartup - startTime < configTimeout)
		{
			yield return null;
		}

		if (!www.isDone)
		{
			ConsoleLog.LogWarningFormat("AssetDownloadSceneManager >> config timed out >> {0}", configUrl);
		}
		else if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
		{
			ConsoleLog.LogWarningFormat("AssetDownloadSceneManager >> config not loaded >> {0} >> {1}", configUrl, www.error);
		}
		else if (AppConfig.Instance.ApplyConfigByData(www.text))
		{
			ConsoleLog.LogFormat("AssetDownloadSceneManager >> config applied >> {0}", configUrl);
		}
		www.Dispose();
	}
}
