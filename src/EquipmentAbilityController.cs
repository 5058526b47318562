/*
 * Turns a list of abilities into one view object for listeners. InitAbility copies only the first
 * ability's title, name, description and icon source, then raises OnAbilityInitedEvent. It raises
 * the event with null when the list is empty or its first entry is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentAbilityController : MonoBehaviour
{
	public event OnAbilityInitedHandler OnAbilityInitedEvent;

	private void RaiseOnAbilityInitedEvent (EquipmentAbilityViewVO ability)
	{
		if (OnAbilityInitedEvent != null) {
			OnAbilityInitedEvent (ability);
		}
	}

	public void InitAbility (List<AbilityVO> abilities)
	{
		EquipmentAbilityViewVO abilityView = null;
		// Later entries are ignored; a null list itself would throw on Count.
		if (abilities.Count != 0 && abilities [0] != null) {
			abilityView = new EquipmentAbilityViewVO ();
			abilityView.abilityTitle = abilities [0].Title;
			abilityView.abilityName = abilities [0].Name;
			abilityView.abilityDescription = abilities [0].Description;
			abilityView.abilitySrc = abilities [0].ability_src;
		}
		RaiseOnAbilityInitedEvent (abilityView);
	}

	public delegate void OnAbilityInitedHandler (EquipmentAbilityViewVO ability);
}
