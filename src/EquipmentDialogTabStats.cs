/*
 * Stats tab of the equipment dialog. It stretches itself to its parent in Start, then InitTab
 * writes the item's base hit points, attack and defense into three text fields and hands the
 * item's ability list to the ability manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentDialogTabStats : MonoBehaviour {

	public Text hpText;
	public Text atkText;
	public Text defText;
	public EquipmentDialogAbilityManager abilityManager;
	public RectTransform rectTransform;

	void Start () {
		Util.FitRectTransformToParent(rectTransform);
	}

	public void InitTab(PlayerEquipmentRO equip) {
		SetStats(equip);
		SetAbility(equip.itemInfo.Abilities);
	}

	void SetStats(PlayerItemRO equip) {
		Stats equipmentStats = equip.BaseStats;

		hpText.text = equipmentStats.hitPoint.ToString();
		atkText.text = equipmentStats.Attack.ToString();
		defText.text = equipmentStats.Defense.ToString();
	}

	public void SetAbility(List<AbilityVO> abilities) {
		abilityManager.SetAbility (abilities);
	}


}
