/*
 * Character version of the sell controller: it reads the selected entries from the character grid
 * and updates the sell value whenever the grid's selection changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInventorySellController : BaseInventorySellController<PlayerCharacterRO>
{
	/// <summary>
	/// The as cast gives null when the dialog is not a LondonCharacterInventoryDialog.
	/// </summary>
	private LondonCharacterInventoryDialog Dialog { get { return dialog as LondonCharacterInventoryDialog; } }
	protected override List<SelectableItemTO> SelectedItems { get { return Dialog.InventoryCharacterGrid.SelectedItems; } }

    public override void Init(BaseInventoryDialog dialog)
	{
        base.Init(dialog);
		// Subscribes after base.Init, because Dialog is null until the base sets it.
		Dialog.InventoryCharacterGrid.OnSelectedItemsChanged += HandleOnSelectedItemsChanged;
	}

	/// <summary>
	/// Calls the base method, so the sell-completed handler is removed as well.
	/// </summary>
	protected override void OnDestroy()
	{
        Dialog.InventoryCharacterGrid.OnSelectedItemsChanged -= HandleOnSelectedItemsChanged;
        base.OnDestroy();
	}
}
