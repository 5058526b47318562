/*
 * Resources.Load runs once per name, later calls return the cached asset, and
 * GetPrefabInstanceByName clones it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads views by name from Resources and keeps them for the next use.
/// </summary>
public class PrefabManager : Singleton<PrefabManager>
{
	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public GameObject GetPrefabReferenceByName(string prefabName)
	{
		GameObject prefab;
		// The null check also catches a cached prefab Unity has since destroyed, which is then
		// loaded again.
		if (prefabs.TryGetValue(prefabName, out prefab) && prefab != null)
		{
			return prefab;
		}

		prefab = Resources.Load<GameObject>(prefabName);
		// A name that fails to load is not cached, so each later call tries loading it again.
		if (prefab == null)
		{
			ConsoleLog.LogWarningFormat("PrefabManager >> prefab '{0}' not found", prefabName);
			return null;
		}

		prefabs[prefabName] = prefab;
		return prefab;
	}

	public GameObject GetPrefabInstanceByName(string prefabName)
	{
		GameObject prefab = GetPrefabReferenceByName(prefabName);
		return prefab == null ? null : Instantiate(prefab);
	}
}
