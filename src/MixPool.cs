using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of several prefabs: an entry released to the pool waits inactive under the
/// pool until its prefab is asked for again.
/// </summary>
public class MixPool : MonoBehaviour
{
	private readonly Dictionary<PoolEntry, Stack<PoolEntry>> freeEntries = new Dictionary<PoolEntry, Stack<PoolEntry>>();

	public T GetPoolEntry<T>(T prefab) where T : PoolEntry
	{
		Stack<PoolEntry> free;
		if (freeEntries.TryGetValue(prefab, out free))
		{
			while (free.Count > 0)
			{
				PoolEntry pooled = free.Pop();
				if (pooled != null)
				{
					pooled.gameObject.SetActive(true);
					return (T)pooled;
				}
			}
		}

		T entry = Instantiate(prefab, transform, true);
		entry.pool = this;
		entry.prefab = prefab;
		entry.gameObject.SetActive(true);
		return entry;
	}

	public void Release(PoolEntry entry)
	{
		entry.gameObject.SetActive(false);
		entry.transform.SetParent(transform, false);

		Stack<PoolEntry> free;
		if (!freeEntries.TryGetValue(entry.prefab, out free))
		{
			free = new Stack<PoolEntry>();
			freeEntries[entry.prefab] = free;
		}
		free.Push(entry);
	}
}
