/*
 * Character grid that builds CharacterButton entries from InventoryService's sorted characters
 * under the grid's selection filter.
 */
using System.Collections.Generic;
using System.Linq;


public class LondonCharacterList : InventoryGrid
{
	public override string ItemPrefabName { get { return "CharacterButton"; } }

	protected override List<PlayerItemRO> GetSortedItemList(InventorySorting sorting)
	{
		return CSharpSingleton<InventoryService>.Instance.GetSortedCharacters (sorting, base.selectionFilter, false).Cast<PlayerItemRO> ().ToList();
	}
}
