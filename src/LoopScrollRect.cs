using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroll list that keeps only a pool of entry objects alive: the entries of the indexes in view
/// are bound (ILoopScrollable.ScrollCellIndex, then the instantiated callback), those that leave
/// the view are handed back (the removed callback) and reused.
/// </summary>
public abstract class LoopScrollRect : MonoBehaviour
{
    [Tooltip("Parent of the entries; it moves as the list scrolls")]
    public RectTransform content;

    protected int totalCount;
    protected int poolSize;

    string prefabName;
    Action<GameObject> onEntryInstantiated;
    Action<GameObject> onEntryRemoved;
    bool initialized;
    int firstIndex;

    readonly SortedDictionary<int, GameObject> liveEntries = new SortedDictionary<int, GameObject>();
    readonly Stack<GameObject> pool = new Stack<GameObject>();

    public bool Initialized
    {
        get { return initialized; }
    }

    public int TotalCount
    {
        get { return totalCount; }
    }

    /// <summary>
    /// Starts the list with one entry view for every row.
    /// </summary>
    /// <param name="prefabName">entry view name</param>
    /// <param name="poolSize">how many entries may be alive at once</param>
    /// <param name="totalCount">how many rows the list has</param>
    public void InitLoopScrollSinglePrefab(string prefabName, int poolSize, int totalCount, Action<GameObject> onEntryInstantiated, Action<GameObject> onEntryRemoved)
    {
        DropAll();
        this.prefabName = prefabName;
        this.poolSize = Mathf.Max(1, poolSize);
        this.onEntryInstantiated = onEntryInstantiated;
        this.onEntryRemoved = onEntryRemoved;
        initialized = true;
        UpdateEntriesSource(totalCount);
    }

    /// <summary>
    /// The rows changed: every entry in view is bound again, entries past the end are handed back.
    /// </summary>
    public void UpdateEntriesSource(int totalCount)
    {
        this.totalCount = Mathf.Max(0, totalCount);
        if (!initialized)
        {
            return;
        }
        ReleaseAll();
        UpdateContentSize();
        firstIndex = ClampFirstIndex(GetFirstVisibleIndex());
        FillWindow();
    }

    protected virtual void LateUpdate()
    {
        if (!initialized)
        {
            return;
        }
        int first = ClampFirstIndex(GetFirstVisibleIndex());
        if (first == firstIndex)
        {
            return;
        }
        firstIndex = first;
        List<int> leaving = new List<int>();
        foreach (int index in liveEntries.Keys)
        {
            if (index < firstIndex || index >= firstIndex + poolSize)
            {
                leaving.Add(index);
            }
        }
        foreach (int index in leaving)
        {
            Release(index);
        }
        FillWindow();
    }

    /// <summary>
    /// Index of the first row in view.
    /// </summary>
    protected abstract int GetFirstVisibleIndex();

    protected abstract void UpdateContentSize();

    /// <summary>
    /// The index of a live entry, or -1.
    /// </summary>
    protected int IndexOfEntry(GameObject entry)
    {
        foreach (KeyValuePair<int, GameObject> pair in liveEntries)
        {
            if (pair.Value == entry)
            {
                return pair.Key;
            }
        }
        return -1;
    }

    int ClampFirstIndex(int index)
    {
        return Mathf.Clamp(index, 0, Mathf.Max(0, totalCount - 1));
    }

    void FillWindow()
    {
        int end = Mathf.Min(totalCount, firstIndex + poolSize);
        for (int index = firstIndex; index < end; index++)
        {
            if (!liveEntries.ContainsKey(index))
            {
                Bind(index);
            }
        }
        int sibling = 0;
        foreach (GameObject entry in liveEntries.Values)
        {
            entry.transform.SetSiblingIndex(sibling++);
        }
    }

    void Bind(int index)
    {
        GameObject entry = pool.Count > 0 ? pool.Pop() : Util.CreatePrefab(prefabName, content, false);
        entry.SetActive(true);
        liveEntries[index] = entry;
        ILoopScrollable scrollable = entry.GetComponent<ILoopScrollable>();
        if (scrollable != null)
        {
            scrollable.ScrollCellIndex(index);
        }
        if (onEntryInstantiated != null)
        {
            onEntryInstantiated(entry);
        }
    }

    void Release(int index)
    {
        GameObject entry = liveEntries[index];
        liveEntries.Remove(index);
        if (entry == null)
        {
            return;
        }
        if (onEntryRemoved != null)
        {
            onEntryRemoved(entry);
        }
        entry.SetActive(false);
        pool.Push(entry);
    }

    /// <summary>
    /// The entries of the rows before a new start go with those rows (the game erases the list
    /// before it starts it anew): none is handed back against the new rows or reused.
    /// </summary>
    void DropAll()
    {
        foreach (GameObject entry in liveEntries.Values)
        {
            Destroy(entry);
        }
        foreach (GameObject entry in pool)
        {
            Destroy(entry);
        }
        liveEntries.Clear();
        pool.Clear();
    }

    void ReleaseAll()
    {
        foreach (int index in new List<int>(liveEntries.Keys))
        {
            Release(index);
        }
    }
}
