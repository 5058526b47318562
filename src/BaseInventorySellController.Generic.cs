/*
 * Totals the sell value of the subclass's selected entries and sends them to the server as one
 * sell request. Subclasses supply SelectedItems and hook HandleOnSelectedItemsChanged to their
 * grid so the label follows the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class BaseInventorySellController<ItemClass> : BaseInventorySellController where ItemClass : PlayerItemRO
{
	protected abstract List<SelectableItemTO> SelectedItems { get; }

	protected void HandleOnSelectedItemsChanged(List<SelectableItemTO> obj)
	{
		UpdateValueLabel();
	}

        /// <summary>
        /// Each entry adds its sell price at the item's level times the entry amount; for example,
        /// price 40 and amount 3 add 120. A null or empty selection gives 0.
        /// </summary>
        protected override int GetTotalSellValue()
        {
		int totalValue = 0;
			
		if(SelectedItems == null || SelectedItems.Count == 0)
		{
			return totalValue;
		}

		foreach(SelectableItemTO item in SelectedItems)
		{
		    int itemValue = item.item.itemInfo.GetSellPrice(item.item.Level);
			itemValue *= item.amount;
		    totalValue += itemValue;
		}

        return totalValue;
    }

	/// <summary>
	/// The calls run in a fixed order: start the request, add each entry, then send. Entries with
	/// no item or amount 0 are skipped. The spinner stays up until the base class's completion
	/// handler hides it.
	/// </summary>
	public override void HandleConfirmButton()
	{
		if(SelectedItems.Count == 0)
		{
			return;
		}

		RequestManager.StartNewSelling();

		foreach(SelectableItemTO item in SelectedItems)
		{
            if (item == null || item.item == null || item.amount == 0)
            {
                continue;
            }

            RequestManager.AddSellingItem(item.item.IUID, item.amount);
		}

		RequestManager.SellItems();
		dialog.ShowSpinner();
	}

}
