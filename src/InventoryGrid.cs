/*
 * Grid whose entries are SelectableItemTO objects. These are built from the sorted, filtered items
 * plus leading placeholders, and the scroll rect maps each cell's ScrollIndex to one entry. Clicks
 * go through HandleButtonAction: Normal mode passes the click on, the two selection modes change
 * selection flags, and Disabled mode ignores it. Picking part of a stack splits off a temporary
 * entry that is added to the list, and unselecting it removes it and restores the source amounts.
 * Each selection change redraws the bound buttons and raises OnSelectedItemsChanged with the
 * selected entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class InventoryGrid : BaseInventoryGridView
{
    public event Action<List<SelectableItemTO>> OnSelectedItemsChanged;

    /// <summary>
    /// itemFilter decides which items are listed at all; selectionFilter decides which can be
    /// selected, and also drives the disabled look and the sort.
    /// </summary>
    public delegate bool ItemFilterHandler(PlayerItemRO item);
    protected ItemFilterHandler itemFilter;
    protected ItemFilterHandler selectionFilter;

    public List<SelectableItemTO> SelectableItems { get { return selectableItems; } }
    /// <summary>
    /// Builds a new list by scanning every entry on each read.
    /// </summary>
    public List<SelectableItemTO> SelectedItems { get { return selectableItems.FindAll(i => i.isSelected); } }


    public override int TotalItemCount
    {
        get
        {
            if (selectableItems == null)
            {
                return 0;
            }

            return selectableItems.Count;
        }
    }


    private List<SelectableItemTO> selectableItems = new List<SelectableItemTO>();

    /// <summary>
    /// Passed to the sort function together with selectionFilter.
    /// </summary>
    protected bool isShowSelectableBefore = true;

    /// <summary>
    /// The defaults accept any non-null item until SetFilters replaces them.
    /// </summary>
    void Awake()
    {
        itemFilter = DefaultItemFilter;
        selectionFilter = DefaultSelectionFilter;
    }

    /// <summary>
    /// Disabled mode has no case, so clicks in that mode do nothing.
    /// </summary>
    private void HandleButtonAction(InventoryEntryButton button)
    {
        if (button == null || button.Item == null)
        {
            return;
        }

        switch (Mode)
        {
            case ListMode.Normal:
                RaiseOnButtonAction(button);
                break;

            case ListMode.SingleSelection:
                ClickOnSelectableItemSingleSelectionMode(button.Item);
                SelectionChanged();
                break;

            case ListMode.MultiSelection:
                ClickOnSelectableItemMultiSelectionMode(button.Item);
                SelectionChanged();
                break;
        }
    }

    /// <summary>
    /// Matches by item reference and always applies single-selection behavior, whatever the current
    /// mode.
    /// </summary>
    public void InvokeClickOnSelectedItem(PlayerItemRO item)
    {
        if(item == null)
        {
            return;
        }

        SelectableItemTO selectableItem = selectableItems.Find(i => i.item == item);

        if(selectableItem != null)
        {
            ClickOnSelectableItemSingleSelectionMode(selectableItem);
            SelectionChanged();
        }
    }

    public override void Select(SelectableItemTO item)
    {
        SelectItem(item);
        SelectionChanged();
    }

    public override void UnSelect(SelectableItemTO item)
    {
        UnSelectItem(item);
        SelectionChanged();
    }

    public override void UnSelectAll()
    {
        UnSelectAllItem();
        SelectionChanged();
    }

    private bool IsSelected(SelectableItemTO item)
    {
        if (item == null)
        {
            return false;
        }

        return item.isSelected;
    }

    /// <summary>
    /// Clears every selection first, which also removes temporary split entries, then selects the
    /// clicked entry.
    /// </summary>
    private void ClickOnSelectableItemSingleSelectionMode(SelectableItemTO item)
    {
        UnSelectAllItem();
        SelectItem(item);
    }

    /// <summary>
    /// Selected entries, or entries the selection filter rejects, are unselected. Otherwise the
    /// entry is selected while fewer than selectionLimit entries are selected; with the default
    /// limit of 5 and five selected, the sixth click only raises the limit event. A temporary split
    /// entry counts as one.
    /// </summary>
    private void ClickOnSelectableItemMultiSelectionMode(SelectableItemTO item)
    {
        if (IsSelected(item) || !selectionFilter(item.item))
        {
            UnSelectItem(item);
        }
        else if (SelectedItems.Count < selectionLimit)
        {
            SelectItem(item);
        }
        else
        {
            RaiseOnSelectionExceedingLimit();
        }
    }

    /// <summary>
    /// Only items that are stackable and hold more than one unit can be split. An entry holding one
    /// unit or fewer goes straight to the split logic with its whole amount, and a larger entry
    /// first asks the player how many to take.
    /// </summary>
    private void SelectItem(SelectableItemTO item)
    {
        if (ItemIsSeparable(item.item))
        {
            if (item.amount <= 1)
            {
                ProceedItemSelect(item, item.amount);
            }
            else
            {
                OpenSelectAmountDialog(item);
            }
        }
        else
        {
            item.isSelected = true;
        }
    }

    private bool ItemIsSeparable(PlayerItemRO item)
    {
        return item.itemInfo.IsStackable() && item.amount > 1;
    }

	private void UnSelectAllItem()
	{
		// FindAll returns a separate list, which is needed because UnSelectItem may remove
		// temporary entries from selectableItems during the loop.
		List<SelectableItemTO> allSelectedItem = selectableItems.FindAll(i => i.isSelected);
		foreach(SelectableItemTO item in allSelectedItem)
		{
			UnSelectItem(item);
		}
	}

    /// <summary>
    /// Temporary entries are removed and the scroll rect is told the new count. Before that, the
    /// amounts of every non-temporary entry for the same item type are reset.
    /// </summary>
    private void UnSelectItem(SelectableItemTO item)
    {
        if (item.isTemporary)
        {
            ResetSourceItems(item.item);
            selectableItems.Remove(item);
            scrollRect.UpdateEntriesSource(TotalItemCount);
        }
        else
        {
            item.isSelected = false;
        }
    }

    private void ResetSourceItems(PlayerItemRO sourceItem)
    {
        // Matches by itemInfo, so every stack of the same item type is reset, not only the one the
        // split came from.
        List<SelectableItemTO> sourceItems = selectableItems.FindAll(i => i.item.itemInfo == sourceItem.itemInfo && !i.isTemporary);
        foreach (SelectableItemTO item in sourceItems)
        {
            item.ResetAmount();
        }
    }

    private void OpenSelectAmountDialog(SelectableItemTO sourceOfItem)
    {
        // The dialog allows 0 up to the entry's amount. The handler runs later, when the player
        // confirms, and a choice of 0 changes nothing.
        LondonSelectAmountDialog amountDialog = LondonSelectAmountDialog.Init(0, sourceOfItem.amount);
        amountDialog.OnAmountSelectedEvent += (int amount) =>
        {
            ProceedItemSelect(sourceOfItem, amount);
        };
    }

    /// <summary>
    /// The count is refreshed and listeners are notified here, because this path can finish after
    /// the dialog closes, outside the click handler.
    /// </summary>
    private void ProceedItemSelect(SelectableItemTO sourceOfItem, int amount)
    {
        if(amount == 0)
        {
            return;
        }

        SelectStackableItem(sourceOfItem, amount);
        scrollRect.UpdateEntriesSource(TotalItemCount);
        SelectionChanged();
    }

    /// <summary>
    /// Looks for an existing temporary entry for this item type, and for a non-temporary entry of
    /// that type that is already selected whole.
    /// </summary>
    private void SelectStackableItem(SelectableItemTO sourceOfItem, int amount)
    { 
		SelectableItemTO selectedItem = selectableItems.Find(i => {bool g = true; return i.item.itemInfo == sourceOfItem.item.itemInfo && i.isTemporary == g; });
        SelectableItemTO sourceItem = selectableItems.Find(i => i.item.itemInfo == sourceOfItem.item.itemInfo && !i.isTemporary && i.isSelected);

        // First pick of this type: taking the full amount just flags the entry. For example, with
        // 10 in the stack, choosing 10 flags it, while choosing 4 splits off 4 through SelectItems
        // and appends the returned entry.
        if (selectedItem == null && sourceItem == null)
        {
            if (amount >= sourceOfItem.amount)
            {
                sourceOfItem.isSelected = true;
                return;
            }
            else
            {
                SelectableItemTO ga1 = sourceOfItem.SelectItems(amount);
                selectableItems.Add(ga1);
                return;
            }
        }
        
        // A temporary entry already exists, so the new amount is split off and added to it instead
        // of creating a second entry.
        if (selectedItem != null)
        {
            SelectableItemTO ga1 = sourceOfItem.SelectItems(amount);
            selectedItem.AddItems(ga1.amount);
            return;
        }
        
        // A whole stack is already selected but there is no temporary entry yet: that stack is
        // split in full into a new entry, the newly chosen amount is added to it, and the new
        // entry is appended.
        if (selectedItem == null && sourceItem != null)
        {
            SelectableItemTO selectedSourceItem = sourceItem.SelectItems(sourceItem.amount);
            SelectableItemTO ga1 = sourceOfItem.SelectItems(amount);
            selectedSourceItem.AddItems(ga1.amount);
            selectableItems.Add(selectedSourceItem);
            return;
        }
    }

    /// <summary>
    /// Redraws the bound buttons before notifying listeners.
    /// </summary>
    private void SelectionChanged()
    {
        UpdateSelectionGraphic();

        if (OnSelectedItemsChanged != null)
        {
            OnSelectedItemsChanged(SelectedItems);
        }
    }

    protected abstract List<PlayerItemRO> GetSortedItemList(InventorySorting sorting);

    protected List<SelectableItemTO> GetFirstEmptySlots()
    {
        List<SelectableItemTO> firstEmptySlots = new List<SelectableItemTO>();
        for (int i = 0; i < amountOfFirstEmptySlots; i++)
        {
            // Placeholders have amount 1, so CreateButtonEntry keeps their cell active; their item
            // stays null.
            SelectableItemTO emptySlot = new SelectableItemTO();
            emptySlot.amount = 1;
            firstEmptySlots.Add(emptySlot);
        }

        return firstEmptySlots;
    }

    /// <summary>
    /// Removes as many placeholders as GetFirstEmptySlots adds.
    /// </summary>
    protected void RemoveFirstEmptySlotsFromList(List<SelectableItemTO> list)
    {
        List<SelectableItemTO> firstEmptySlots = GetFirstEmptySlots();
        foreach (SelectableItemTO slot in firstEmptySlots)
        {
            // Each pass removes the first invisible entry that has no item; the list from
            // GetFirstEmptySlots is used only for its count.
            list.Remove(list.Find(entry => entry.isInvisible && entry.item == null));
        }
    }

    /// <summary>
    /// Rebuilds from source data: the items are sorted, filtered, and each one expands to its slots
    /// via GetItemSlots. The new entries replace the old ones, so earlier selections and split
    /// entries do not carry over.
    /// </summary>
    public override void RenderItemList()
    {
        List<PlayerItemRO> originalItemList = GetSortedItemList(sorting);

        List<PlayerItemRO> filteredItemList = originalItemList.Where(item => itemFilter(item)).ToList();

        selectableItems = new List<SelectableItemTO>();
        selectableItems.AddRange(GetFirstEmptySlots());
		foreach (PlayerItemRO item in filteredItemList)
		{
			selectableItems.AddRange(item.GetItemSlots());
		}

        ItemButtons.Clear();

        scrollRect.UpdateEntriesSource(TotalItemCount);        

        RaiseOnRender();

    }

    /// <summary>
    /// Re-sorts the entries already built, keeping their selection flags and split entries;
    /// placeholders are stripped before the sort and put back in front.
    /// </summary>
    public override void RenderCreatedItemList()
    {
         List<SelectableItemTO> selectableItems = GetSortedSelectableItemList(sorting);    
 
         this.selectableItems = new List<SelectableItemTO>();
         this.selectableItems.AddRange(GetFirstEmptySlots());
         this.selectableItems.AddRange(selectableItems);
        
         ItemButtons.Clear();
 
         scrollRect.UpdateEntriesSource(TotalItemCount);        
 
         RaiseOnRender();
    }
   
    protected List<SelectableItemTO> GetSortedSelectableItemList(InventorySorting sorting)
    {
        // Works on a copy, so the live list changes only when it is replaced.
        List<SelectableItemTO> list = new List<SelectableItemTO>();
        list.AddRange(SelectableItems);

        RemoveFirstEmptySlotsFromList(list);

        list.Sort(InventoryService.GetSortItemSelectableFunction(sorting, selectionFilter, isShowSelectableBefore));

        return list;
    }

    public void CreateButtonEntry(InventoryEntryButton buttonEntry, SelectableItemTO item)
    {
        // Entries with amount 0 keep their cell but hide it.
        if (item.amount == 0)
        {
            buttonEntry.gameObject.SetActive(false);
        }
        else
        {
            buttonEntry.gameObject.SetActive(true);
        }

		buttonEntry.isButtonInvisible = item.isInvisible;
        buttonEntry.SetSelectableItem(item);

        // Invisible entries get no selection look and no click handler. In multi-selection the
        // checkmark shows selection; in the other modes the highlight does.
        if (!item.isInvisible)
        {
            if (Mode == ListMode.MultiSelection)
            {
                buttonEntry.SetSelected(false);
                buttonEntry.SetCheckmark(IsSelected(item));
            }
            else
            {                
                buttonEntry.SetSelected(IsSelected(item));
                buttonEntry.SetCheckmark(false);
            }

            // Cells are recycled, so the old listener is removed before the new one is added;
            // otherwise one click would fire several handlers.
            buttonEntry.button.onClick.RemoveAllListeners();
            buttonEntry.button.onClick.AddListener(() => { HandleButtonAction(buttonEntry); });
        }

        UpdateDisableGraphic(buttonEntry);

        // A cell bound again to a new entry stays in ItemButtons only once.
        if (!ItemButtons.Any(b => b == buttonEntry))
        {
            ItemButtons.Add(buttonEntry);
        }
    }

    protected override void OnEntryInstantiated(GameObject entry)
    {
        InventoryEntryButton entryButton = entry.GetComponent<InventoryEntryButton>();

        // Indexes past the end are ignored, for example when the list shrank after the scroll rect
        // took its count.
        if (entryButton == null || entryButton.ScrollIndex >= selectableItems.Count)
        {
            return;
        }

        if (sorting != null)
        {
            entryButton.sortingType = sorting.CurrentSortingTypeInt;
        }

        SelectableItemTO selectableItem = selectableItems[entryButton.ScrollIndex];

        this.CreateButtonEntry(entryButton, selectableItem);
    }

    /// <summary>
    /// Covers only bound buttons; cells bound later take their look in CreateButtonEntry.
    /// </summary>
    private void UpdateSelectionGraphic()
    {
        foreach (InventoryEntryButton button in ItemButtons)
        {
            bool isSelected = button.Item.isSelected;
            if (Mode == ListMode.MultiSelection)
            {
                button.SetSelected(false);
                button.SetCheckmark(isSelected);
            }
            else
            {
                button.SetSelected(isSelected);
                button.SetCheckmark(false);
            }
        }
    }

    private void UpdateDisableGraphic()
    {
        foreach (InventoryEntryButton button in ItemButtons)
        {
            UpdateDisableGraphic(button);
        }
    }

    private void UpdateDisableGraphic(InventoryEntryButton button)
    {
        // Invisible entries are never disabled, and Normal mode disables nothing. Disabled mode
        // disables every visible entry, and the selection modes disable entries whose item the
        // selection filter rejects.
        bool disable = !button.Item.isInvisible && (Mode == ListMode.Disabled || (Mode != ListMode.Normal && !selectionFilter(button.Item.item)));
        button.SetDisable(disable);
    }

    /// <summary>
    /// A null filter keeps the current one. A call after Start logs an error but still applies, and
    /// its filters only take effect at the next render.
    /// </summary>
    public void SetFilters(ItemFilterHandler itemFilter, ItemFilterHandler selectionFilter, bool isShowSelectableBefore)
    {
        if (Started)
        {
            ConsoleLog.LogError("BaseInventoryGrid.SetFilters: Filter should be setted right after init.");
        }

        if (itemFilter != null)
        {
            this.itemFilter = itemFilter;
        }

        if (selectionFilter != null)
        {
            this.selectionFilter = selectionFilter;
        }

        this.isShowSelectableBefore = isShowSelectableBefore;
    }

    private bool DefaultItemFilter(PlayerItemRO item)
    {
        return item != null;
    }

    private bool DefaultSelectionFilter(PlayerItemRO item)
    {
        return item != null;
    }

    /// <summary>
    /// Setting the current mode again does nothing. Otherwise the mode is stored first, because
    /// both redraws and the change event read it.
    /// </summary>
    public void SetMode(BaseInventoryGridView.ListMode mode)
    {
        bool isSame = mode == Mode;
        if (isSame)
        {
            return;
        }

        this.mode = mode;

        UpdateSelectionGraphic();
        UpdateDisableGraphic();

        SelectionChanged();
    }
}
