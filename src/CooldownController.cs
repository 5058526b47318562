/*
 * Tracks a unit's active-ability cooldown in turns. EnableCooldown records the casting turn and
 * loads the cooldown of the first active ability. UpdateCooldown counts it down and disables it at
 * zero. Player units mirror each change on their ability button.
 */
using UnityEngine;
using System.Collections.Generic;

public class CooldownController{
	BaseCharacterUnit unit;
	PlayerCharacterUnit playerUnit;
	GameplayManager gameplayManager;
	int activeAbilityCooldown;
	int cooldown;
	int turnCasted;
	public CooldownController(BaseCharacterUnit unit,GameplayManager gameplayManager){
		this.unit = unit;
		this.gameplayManager = gameplayManager;
		//Get active cooldown ability (can be change later to be customable)
		List<AbilityGameplayTO> activeAbility = unit.GetActiveAbilities();
		if(!activeAbility.IsNullOrEmpty()){
			// Only the first active ability's cooldown is read; a unit with no active abilities
			// keeps 0 here, so EnableCooldown leaves IsCooldownOn false.
			activeAbilityCooldown = activeAbility[0].AbilityInfo.cooldown;
		}
		playerUnit = unit as PlayerCharacterUnit;
	}
	
	public void EnableCooldown(){
		turnCasted = gameplayManager.TurnCount;
		cooldown = activeAbilityCooldown;
		if(playerUnit != null)
			playerUnit.AbilityButton.EnableCooldown (cooldown);
	}

	public void DisableCooldown(){
		cooldown = 0;
		if(playerUnit != null)
			playerUnit.AbilityButton.DisableCooldown ();
	}

	public void UpdateCooldown(){
		int gameplayTurn = gameplayManager.TurnCount;
		// No decrement happens on the casting turn itself. With one call per turn, a cooldown of 2
		// cast on turn 5 reads 2 on turn 5, 1 on turn 6, and 0 on turn 7, which disables it.
		if( gameplayTurn != turnCasted){
			cooldown--;
		}

		if(playerUnit != null)
			playerUnit.AbilityButton.UpdateCooldownText (cooldown);

		if(cooldown <= 0){
			DisableCooldown();
		}
	}

	public bool IsCooldownOn(){
		return cooldown > 0;
	}

}
