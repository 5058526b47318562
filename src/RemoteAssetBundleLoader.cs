using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the asset bundles named in bundleNames from the asset server as a loading operation;
/// UnpackBundles then stores them in the data folder, where the game reads them.
/// </summary>
public class RemoteAssetBundleLoader : MonoBehaviour, ILoadingOperation
{
	public List<string> bundleNames = new List<string>();

	private readonly Dictionary<string, byte[]> downloadedBundles = new Dictionary<string, byte[]>();
	private bool loadingDone;
	private Exception loadingError;

	#region ILoadingOperation
	public bool IsLoadingDone()
	{
		return loadingDone;
	}

	public Exception GetLoadingError()
	{
		return loadingError;
	}

	public void StartLoading()
	{
		loadingDone = false;
		loadingError = null;
		StartCoroutine(DownloadBundles());
	}
	#endregion

	private IEnumerator DownloadBundles()
	{
		string assetURL = AppConfig.Instance.GetAssetURL();
		foreach (string bundleName in bundleNames)
		{
			if (downloadedBundles.ContainsKey(bundleName))
			{
				continue;
			}

			WWW www = new WWW(assetURL + bundleName);
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				ConsoleLog.LogErrorFormat("RemoteAssetBundleLoader >> {0} >> {1}", bundleName, www.error);
				loadingError = new Exception(Util.GetWord("download_error", "Cannot download additional content"));
				www.Dispose();
				break;
			}

			downloadedBundles[bundleName] = www.bytes;
			www.Dispose();
		}

		loadingDone = true;
	}

	/// <summary>
	/// Writes each downloaded bundle to the data folder, one a frame.
	/// </summary>
	public IEnumerator UnpackBundles()
	{
		loadingError = null;
		foreach (KeyValuePair<string, byte[]> bundle in downloadedBundles)
		{
			try
			{
				string path = Util.GetDataPath(Path.Combine("bundles", bundle.Key));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, bundle.Value);
			}
			catch (Exception e)
			{
				ConsoleLog.LogError("RemoteAssetBundleLoader >> UnpackBundles >> " + e.Message);
				loadingError = e;
				yield break;
			}
			yield return null;
		}
		downloadedBundles.Clear();
	}
}
