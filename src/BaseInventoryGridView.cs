/*
 * Abstract base for a scrolling inventory grid backed by a recycling scroll rect. Init hands the
 * scroll rect a prefab name, pool size and item count, and the scroll rect calls back into
 * OnEntryInstantiated and OnEntryRemoved as cells are bound or dropped. Subclasses supply the
 * data, rendering and selection rules. This class keeps the list of bound buttons, the public
 * events, the sorting subscription and the scroll animations. Init must run before Start renders,
 * because rendering pushes counts into scrollRect. A sorting change re-sorts the entries already
 * built instead of rebuilding them from the source data.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public abstract class BaseInventoryGridView : MonoBehaviour
{
    public enum ListMode
    {
        Normal,
        MultiSelection,
        SingleSelection,
        Disabled
    }

    public event Action OnRender;
    public event Action<InventoryEntryButton> OnButtonAction;
    public event Action OnSelectionExceedingLimit;

    public GameObject listContainer;
    public LoopVerticalScrollRect scrollRect;

    /// <summary>
    /// Count of placeholder entries put ahead of the real items; InventoryGrid builds this many
    /// entries, each with amount 1 and no item, at the front of its list.
    /// </summary>
    [Tooltip("You can make add the gaps to the first slots of grid.")]
    public int amountOfFirstEmptySlots = 0;

	/// <summary>
	/// Passed to the scroll rect as its pool size in Init.
	/// </summary>
	public int poolSize = 30;
	/// <summary>
	/// In multi-selection mode a new pick is refused, and OnSelectionExceedingLimit is raised, once
	/// this many entries are selected.
	/// </summary>
	public int selectionLimit = 5;

    public abstract int TotalItemCount { get; }
    public abstract string ItemPrefabName { get; }

    public bool Started { get { return started; } }
    public ListMode Mode { get { return mode; } }
    public List<InventoryEntryButton> ItemButtons { get { return itemButtons; } }

    /// <summary>
    /// Buttons currently bound to entries: InventoryGrid adds them when binding, OnEntryRemoved
    /// drops them, and each render clears the list so the scroll rect can rebind.
    /// </summary>
    private List<InventoryEntryButton> itemButtons = new List<InventoryEntryButton>();

    protected InventorySorting sorting;

    private bool started = false;
    protected ListMode mode = ListMode.Normal;

    /// <summary>
    /// C# events can only be invoked inside the class that declares them, so subclasses raise these
    /// events through these helpers.
    /// </summary>
    protected void RaiseOnRender()
    {
        if (OnRender != null)
        {
            OnRender();
        }
    }

    protected void RaiseOnSelectionExceedingLimit()
    {
        if (OnSelectionExceedingLimit != null)
        {
            OnSelectionExceedingLimit();
        }
    }

    protected void RaiseOnButtonAction(InventoryEntryButton button)
    {
        if (OnButtonAction != null)
        {
            OnButtonAction(button);
        }
    }

    /// <summary>
    /// Loads the prefab named after the concrete type T and returns its T component.
    /// </summary>
    public static T CreateNew<T>(Transform parent) where T : BaseInventoryGridView
    {
        GameObject obj = Util.CreatePrefab(typeof(T).Name, parent, true);
        T grid = obj.GetComponent<T>();
        return grid;
    }

    public void Init()
    {
        // The item count is read at this moment; later changes reach the scroll rect through
        // UpdateEntriesSource.
        scrollRect.InitLoopScrollSinglePrefab(ItemPrefabName, poolSize, TotalItemCount, OnEntryInstantiated, OnEntryRemoved);
	}

	/// <summary>
	/// Clears the children of this transform before switching to the new scroll rect and container,
	/// then runs the normal Init.
	/// </summary>
	public void Init(LoopVerticalScrollRect scrollRect, GameObject listContainer)
    {
        Util.EraseList(transform);
        this.scrollRect = scrollRect;
        this.listContainer = listContainer;
        Init();
    }

    public void SetCellSpacing(Vector2 spacing)
    {
        scrollRect.Grid.spacing = spacing;
    }

    /// <summary>
    /// Renders once, and only then marks the view as started; InventoryGrid.SetFilters checks this
    /// flag to warn about late filter changes.
    /// </summary>
    void Start()
    {
		RenderItemList();
        started = true;
    }

    /// <summary>
    /// A null sorting clears the field and subscribes to nothing; OnDestroy only unsubscribes when
    /// a sorting is set.
    /// </summary>
    public void InitSorting<TEnum>(InventorySorting sorting, TEnum sortingType, SortingDirection direction) where TEnum : IConvertible
    {
        this.sorting = sorting;
        if (sorting == null)
        {
            return;
        }

        sorting.Init(sortingType, direction);
        sorting.OnSortingChanged += HandleOnSortingChanged;
    }

    void HandleOnSortingChanged (InventorySorting obj)
    {
		RenderCreatedItemList();
    }

	/// <summary>
	/// Recycled cells keep their button, so the old click handler is removed here, and the button
	/// leaves ItemButtons so selection redraws skip it.
	/// </summary>
	void OnEntryRemoved(GameObject entry)
    {
        InventoryEntryButton entryButton = entry.GetComponent<InventoryEntryButton>();

        entryButton.button.onClick.RemoveAllListeners();
        ItemButtons.Remove(entryButton);
	}

    public void MoveToTop(float duration, Action callback)
    {        
        StartCoroutine(MoveToTopRoutineBody(duration, callback));
    }

    /// <summary>
    /// Waits for the scroll rect's own coroutine to finish before running the callback, which may
    /// be null.
    /// </summary>
    IEnumerator MoveToTopRoutineBody(float duration, Action callback)
    {
        yield return StartCoroutine(scrollRect.MoveToTop(duration));

        if(callback != null) callback();
    }

    public void MoveIntoView(InventoryEntryButton button, float duration, Action callback)
    {
        StartCoroutine(MoveIntoViewRoutineBody(button, duration, callback));
    }

    IEnumerator MoveIntoViewRoutineBody(InventoryEntryButton button, float duration, Action callback)
    {
        yield return StartCoroutine(scrollRect.MoveIntoView(button.gameObject, duration));

        if(callback != null) callback();
    }

    void OnDestroy()
    {
        if (sorting != null)
        {
            sorting.OnSortingChanged -= HandleOnSortingChanged;
        }
    }

    public abstract void RenderItemList();
    public abstract void RenderCreatedItemList();
    protected abstract void OnEntryInstantiated(GameObject entry);
    public abstract void Select(SelectableItemTO item);
    public abstract void UnSelect(SelectableItemTO item);
    public abstract void UnSelectAll();
}
