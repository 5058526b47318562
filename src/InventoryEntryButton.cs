/*
 * Inventory slot that picks its caption from the sorting mode in sortingType: star sorting shows
 * stars, level sorting of a max-level item shows the max-level label, and any other case sets the
 * title from InventorySorting. hideInfo hides the label, the title and every star instead.
 * Subclasses supply the scroll hiding and revealing.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class InventoryEntryButton : BaseInventoryEntryButton {
	public SelectableItemTO TypedItem
	{
		get { return Item; }
	}

	protected override void UpdateText ()
	{
		if (hideInfo)
		{
			maxLevelText.gameObject.SetActive (false);
			titleObject.SetActive (false);

			for (int i = 0; i < stars.Length; i++) 
			{
				GameObject starObj = stars [i];
				starObj.SetActive (false);
			}
			return;
		}
		CharacterSortingOptions option = (CharacterSortingOptions)sortingType;

		if(option == CharacterSortingOptions.sort_star)
		{
			maxLevelText.gameObject.SetActive (false);
			ShowStars ();
		}
		else if (option == CharacterSortingOptions.sort_level && TypedItem.item.isMaxLevel ()) 
		{
			maxLevelText.gameObject.SetActive (true);
		} else {
			maxLevelText.gameObject.SetActive (false);
			SetTitle (InventorySorting.GetCaptionBySorting(TypedItem.item, option));
		}
	}

	public abstract void SetAsScroll ();
	public abstract void Reveal ();
}
