/*
 * Sell controller for equipment that gives the base class the equipment grid's selected items and
 * listens to that grid's selection changes from Init until OnDestroy. Dialog is a cast, so the
 * dialog passed to Init must be a LondonEquipmentInventoryDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentInventorySellController : BaseInventorySellController <PlayerEquipmentRO>
{
	private LondonEquipmentInventoryDialog Dialog
	{
		get
		{
			return dialog as LondonEquipmentInventoryDialog;
		}
	}

	protected override List<SelectableItemTO> SelectedItems
	{
		get
		{ 
			return Dialog.InventoryEquipmentGrid.SelectedItems;
		}
	}

	public override void Init (BaseInventoryDialog dialog)
	{
		base.Init (dialog);
		Dialog.InventoryEquipmentGrid.OnSelectedItemsChanged += HandleOnSelectedItemsChanged;
	}

	protected override void OnDestroy ()
	{
		Dialog.InventoryEquipmentGrid.OnSelectedItemsChanged -= HandleOnSelectedItemsChanged;
		base.OnDestroy();
	}
}
