/*
 * Picks which equipment dialog tab to show by moving it to the last sibling, which draws it above
 * the other. Materials and anvils get the simple name-and-description tab, and every other item
 * type gets the stats tab.
 */
using UnityEngine;

public class EquipmentDialogTabsController : MonoBehaviour {

	public EquipmentDialogSimpleDescriptionTab simpleDescriptionTab;
	public EquipmentDialogTabStats statsTab;

	public void SetTab(PlayerEquipmentRO equipment) {
		if(equipment.equipmentInfo.item_type == EquipmentInfoVO.ItemType.Material || equipment.equipmentInfo.item_type == EquipmentInfoVO.ItemType.Anvil) {
			InitSimpleDescriptionTab(equipment);
		} else {
			InitStatsTab(equipment);
		}
	}

	void InitSimpleDescriptionTab(PlayerEquipmentRO equipment) {

		simpleDescriptionTab.GetComponent<RectTransform>().SetAsLastSibling();
		simpleDescriptionTab.title.text = equipment.equipmentInfo.Name;
		simpleDescriptionTab.description.text = equipment.equipmentInfo.Description;
	}

	void InitStatsTab(PlayerEquipmentRO equipment) {

		statsTab.GetComponent<RectTransform>().SetAsLastSibling ();
		statsTab.InitTab (equipment);
	}
}
