/*
 * Equipment grid that builds EquipmentButton entries from InventoryService's sorted equipment
 * under the grid's selection filter; the instantiation override only defers to the base.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LondonEquipmentList : InventoryGrid
{
	public override string ItemPrefabName { get { return "EquipmentButton"; } }

	protected override List<PlayerItemRO> GetSortedItemList(InventorySorting sorting)
	{
		return CSharpSingleton<InventoryService>.Instance.GetSortedEquipments(sorting, base.selectionFilter, true).Cast<PlayerItemRO> ().ToList();
	}

	protected override void OnEntryInstantiated(GameObject entry)
	{
		base.OnEntryInstantiated (entry);
	}
}
