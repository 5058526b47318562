/*
 * Cell that holds a player item with an adjustable amount, used to split stacks when items are
 * selected or separated. SeparateCell makes a shallow copy of the cell, takes the requested amount
 * out of this one and gives that amount to the copy.
 */
using UnityEngine;
using UnityEngine.UI;


public class SelectableItemTO
{
	public PlayerItemRO item;
	public int amount;
	public int? initialAmount = null;
	public bool isSelected;
	public bool isTemporary;
	public bool isInvisible;
	
	/// <summary>
	/// A cell made without an item is an invisible placeholder.
	/// </summary>
	public SelectableItemTO()
	{
		isInvisible = true;
	}

	public SelectableItemTO(PlayerItemRO item)
	{
		this.item = item;
		ResetAmount();
	}

	/// <summary>
	/// Restores initialAmount when it is set, and the item's own amount otherwise, which then must
	/// have a value.
	/// </summary>
	public void ResetAmount()
	{
		if(initialAmount == null)
		{
			this.amount = item.amount.Value;
		}
		else
		{
			this.amount = initialAmount.Value;
		}
	}
	
	public void SetItemsAmount(int newAmount)
	{
		amount = newAmount;
	}
	
	public void AddItems(int amountOfItems) 
	{
		amount += amountOfItems;
	}
	
	public int RemoveItems(int removingAmount)
	{
		amount -= removingAmount;
		return amount;
	}

	public SelectableItemTO SelectItems(int amountToSelect)
	{
		return SeparateCell(amountToSelect, true);
	}

	private void SelectCell()
	{
		isSelected = true;
	}
	
	/// <summary>
	/// A cell of 10 separated by 3 keeps 7 and returns a copy holding 3. For selling, the copy is
	/// marked selected and temporary; otherwise its initialAmount becomes 3, so ResetAmount brings
	/// it back to 3.
	/// </summary>
	public SelectableItemTO SeparateCell(int amountToSeparate, bool separateForSelling = false)
	{
		SelectableItemTO newCell = this.MemberwiseClone() as SelectableItemTO;
		RemoveItems(amountToSeparate);
		newCell.SetItemsAmount(amountToSeparate);
		if(separateForSelling)
		{
			newCell.isSelected = true;
			newCell.isTemporary = true;
		}
		else
		{
			newCell.initialAmount = newCell.amount;
		}
		return newCell;
	}
}
