/*
 * Connects the ability controller to its view. Awake subscribes UpdateAbilityView, so SetAbility
 * reaches the view through the controller's event. SetAbility called before Awake would not update
 * the view. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDialogAbilityManager : MonoBehaviour
{
	public EquipmentAbilityView abilityView;
	public EquipmentAbilityController abilityController;

	private void Awake ()
	{
		abilityController.OnAbilityInitedEvent += UpdateAbilityView;
	}

	public void SetAbility (List<AbilityVO> abilities)
	{
		abilityController.InitAbility (abilities);
	}

	private void UpdateAbilityView (EquipmentAbilityViewVO ability)
	{
		abilityView.SetAbility (ability);
	}

	private void OnDestroy ()
	{
		abilityController.OnAbilityInitedEvent -= UpdateAbilityView;
	}
}
