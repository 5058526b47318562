using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LondonSlotService : Singleton<LondonSlotService> {
	public static SlotService.SlotState GetCharacterSlotState(int slotNumber, int amountOfTeammates){
		SlotService.SlotState state = ApiHandleService<SlotService>.Instance.GetCharacterSlotState(slotNumber, amountOfTeammates);
		switch(state){
		case SlotService.SlotState.LevelRequired:
		case SlotService.SlotState.CanBuyGems:
			state = SlotService.SlotState.LevelRequired;
			break;
		case SlotService.SlotState.CoinsRequiredEnoughGems:
		case SlotService.SlotState.CoinsRequiredNotEnoughGems:
			state = SlotService.SlotState.CanBuy;
			break;
		}
		
		return state;
	}
	
	public static SlotService.SlotState GetHelperSlotState(int slotNumber, int amountOfTeammates){
		SlotService.SlotState state = ApiHandleService<SlotService>.Instance.GetCharacterSlotState(slotNumber, amountOfTeammates);
		switch(state){
		case SlotService.SlotState.LevelRequired:
		case SlotService.SlotState.CoinsRequiredEnoughGems:
		case SlotService.SlotState.CoinsRequiredNotEnoughGems:
		case SlotService.SlotState.CanBuy:
		case SlotService.SlotState.CanBuyGems:
			state = SlotService.SlotState.IsEmpty;
			break;
		}
		
		return state;
	}
	
	// Set Initial active team from config
	public void SetInitialTeammates() {
		string[] initialTeam = GameConfig.Instance.PlayerInitialSelectedTeam;
		
		if(initialTeam == null) {
			return;
		}
		
		// Check if these char already member of team.
		if(CSharpSingleton<TeamService>.Instance.GetTeamCharacters(0).Count > 0) {
			return;
		}
		
		List<PlayerCharacterRO> plaCharList = CSharpSingleton<InventoryService>.Instance.GetCharacters();

		int i = 0;
		foreach(PlayerCharacterRO player in plaCharList)
		{	
			if(initialTeam.Contains(player.characterInfo.id)) {
				CSharpSingleton<TeamService>.Instance.AddToTeam(0, player.IUID, i);
				++i;
			}
		}
		CSharpSingleton<TeamService>.Instance.SaveTeamsToLocal();
	}
}
