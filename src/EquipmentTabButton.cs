/*
 * Tab button that carries the equipment item type it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentTabButton : TabButton
{
	public EquipmentInfoVO.ItemType itemType;
}
