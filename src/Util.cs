using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Helpers used all over the game: words, prefabs, UI layout, random values and paths.
/// </summary>
public static class Util
{
	private static string dataPath;

	/// <summary>
	/// The word for the key in the current language, or the default (the key itself when none is
	/// given) when there is none.
	/// </summary>
	public static string GetWord(string key, string defaultWord = null)
	{
		if (defaultWord == null)
		{
			defaultWord = key;
		}
		if (string.IsNullOrEmpty(key))
		{
			return defaultWord;
		}

		string word = CSharpSingleton<GameWordService>.Instance.GameWords(key);
		return word ?? defaultWord;
	}

	/// <summary>
	/// A file's path in the data folder. The folder is read once, so later calls work off the main
	/// thread.
	/// </summary>
	public static string GetDataPath(string fileName)
	{
		if (dataPath == null)
		{
			dataPath = Application.persistentDataPath;
		}
		return Path.Combine(dataPath, fileName);
	}

	#region Prefabs

	public static GameObject CreatePrefab(string prefabName, Transform parent = null, bool instantiateInWorldSpace = false)
	{
		GameObject prefab = Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(prefabName);
		if (prefab == null)
		{
			return null;
		}
		return CreatePrefab(prefab, parent, instantiateInWorldSpace);
	}

	public static GameObject CreatePrefab(GameObject prefab, Transform parent = null, bool instantiateInWorldSpace = false)
	{
		return Object.Instantiate(prefab, parent, instantiateInWorldSpace);
	}

	public static T CreatePrefab<T>(string prefabName, Transform parent = null, bool instantiateInWorldSpace = false)
	{
		GameObject obj = CreatePrefab(prefabName, parent, instantiateInWorldSpace);
		return obj == null ? default(T) : obj.GetComponent<T>();
	}

	public static T CreatePrefab<T>(GameObject prefab, Transform parent, bool instantiateInWorldSpace = false) where T : Component
	{
		return CreatePrefab(prefab, parent, instantiateInWorldSpace).GetComponent<T>();
	}

	public static T CreatePrefab<T>(T prefab, Transform parent, bool instantiateInWorldSpace = false) where T : Component
	{
		return Object.Instantiate(prefab, parent, instantiateInWorldSpace);
	}

	#endregion

	#region UI

	/// <summary>
	/// Destroys every child of the list.
	/// </summary>
	public static void EraseList(Transform list)
	{
		if (list == null)
		{
			return;
		}

		for (int i = list.childCount - 1; i >= 0; i--)
		{
			Object.Destroy(list.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Stretches the rect over its whole parent.
	/// </summary>
	public static void FitRectTransformToParent(RectTransform rectTransform)
	{
		if (rectTransform == null)
		{
			return;
		}

		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
		rectTransform.localScale = Vector3.one;
	}

	public static void SetActive(GameObject obj, bool active)
	{
		if (obj != null && obj.activeSelf != active)
		{
			obj.SetActive(active);
		}
	}

	#endregion

	#region Random

	/// <summary>
	/// From min up to but not including max.
	/// </summary>
	public static int GetRandomRange(int min, int max)
	{
		return Random.Range(min, max);
	}

	public static float GetRandomRange(float min, float max)
	{
		return Random.Range(min, max);
	}

	/// <summary>
	/// Each coordinate between -1 and 1.
	/// </summary>
	public static Vector3 GetRandomVector3()
	{
		return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
	}

	#endregion

	/// <summary>
	/// Far away from every camera, where a new object waits until it is placed.
	/// </summary>
	public static Vector3 GetDefaultSpawnPosition()
	{
		return new Vector3(-10000f, -10000f, 0f);
	}

	public static string GetClassName(object obj, string suffix = null)
	{
		return obj.GetType().Name + suffix;
	}

	public static List<string> SplitByComma(string text)
	{
		List<string> result = new List<string>();
		if (string.IsNullOrEmpty(text))
		{
			return result;
		}

		foreach (string part in text.Split(','))
		{
			string trimmed = part.Trim();
			if (trimmed.Length > 0)
			{
				result.Add(trimmed);
			}
		}
		return result;
	}
}
