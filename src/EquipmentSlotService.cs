/*
 * Answers equipment slot questions for a player character from local data and sends equip and
 * unequip requests to the backend. The request methods store the callbacks, can also send an
 * ability slot with its ability and source rune, and on success pass the parsed response to the
 * player's UpdatePlayer.
 */
using UnityEngine;

public class EquipmentSlotService : ApiHandleService<EquipmentSlotService> {
	
	public CharacterSlotEquipmentRO GetSlot(PlayerCharacterRO playerCharacter, string slot_position){
		// Returns null when no slot has that position; every slot must have slotInfo set.
		return playerCharacter.equipmentSlots.Find(slot => slot.slotInfo.slot_position == slot_position);
	}
	
	public bool CanEquip(PlayerEquipmentRO item, PlayerCharacterRO playerCharacter){
		// Only an equipable value of exactly 1 allows equipping; the class, family and level
		// requirements are then checked.
		if(item.equipmentInfo.equipable != 1){
			return false;
		}
		return item.equipmentInfo.CharacterRequirements.CanCharacterWear(playerCharacter);
	}
	
	public int EquipCost(PlayerEquipmentRO oldItem, PlayerEquipmentRO newItem){
		if(oldItem == null && newItem != null){//First equip costs nothing
			return 0;
		}
		else if(oldItem != null && newItem != null){//Upgrade costs nothing "upgrade pays for itself"
			return 0;
		}
		else {
			// Reached when newItem is null, an unequip, which charges the old item's unequip cost;
			// oldItem must then be non-null.
			return oldItem.equipmentInfo.unequipCostCurrencyAmount;
		}
	}

	public string EquipCurrency(PlayerEquipmentRO oldItem, PlayerEquipmentRO newItem){
		if(oldItem == null && newItem != null){//First equip same as upgrade
			return newItem.equipmentInfo.unequip_cost_currency_type;
		}
		else if(oldItem != null && newItem != null){//Upgrade
			return newItem.equipmentInfo.unequip_cost_currency_type;
		}
		else {
			return oldItem.equipmentInfo.unequip_cost_currency_type;
		}
	}
	
	public bool IsEquipOccupied(PlayerEquipmentRO item, PlayerCharacterRO playerCharacterTryToEquip = null){
		// An item worn by nobody, or by the character trying to equip it, counts as free.
		PlayerCharacterRO playerCharacterOccupied = item.PlayerCharacter;
		if(playerCharacterOccupied == null){
			return false;
		}
		if(playerCharacterTryToEquip != null && playerCharacterOccupied.IUID == playerCharacterTryToEquip.IUID){
			return false;
		}
		return true;
	}

	
	public void SetEquipmentToSlot(PlayerEquipmentRO equipment, PlayerCharacterRO playerCharacter, CharacterSlotEquipmentRO slot, CharacterSlotAbilityRO abilitySlot, System.Action[] callbacks){
		this.requestCallbacks = callbacks;
		string abilitySlotIdStr = string.Empty;
		string abilityIdStr = string.Empty;
		string sourceRuneIdStr = string.Empty;
		// Without an ability slot all three ability fields are sent as empty strings; with one,
		// abilityInfo must be set, and a rune IUID is sent only if the ability has a source.
		if(abilitySlot != null){
			abilityIdStr = abilitySlot.abilityInfo.id + string.Empty;
			abilitySlotIdStr = abilitySlot.slotInfo.id + string.Empty;
			
			if(abilitySlot.Ability.source != null){
				sourceRuneIdStr = abilitySlot.Ability.source.IUID + string.Empty;
			}
		}
			
		APISaveEquipmentToSlot apiCall = new APISaveEquipmentToSlot(equipment.IUID.ToString(), playerCharacter.IUID.ToString(), slot.slotInfo.id.ToString(), abilityIdStr, abilitySlotIdStr, sourceRuneIdStr, OnEquipmentResponse);
			
		NetworkManager.Instance.Send(apiCall, false);
	}
	
	private void OnEquipmentResponse(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request){
		ProcessBackendResponse(backendResult, backendData,
		()=>{
			//SUCCESS
			ParseResponse(backendData);
		},
		()=>{
			//FAILED
		}, "Error on equip item info", true);
	}
	
	public void RemoveEquipmentFromSlot(PlayerCharacterRO playerCharacter, CharacterSlotEquipmentRO slot, CharacterSlotAbilityRO abilitySlot, System.Action[] callbacks){
		this.requestCallbacks = callbacks;
		string abilitySlotIdStr = string.Empty;
		string abilityIdStr = string.Empty;
		string sourceRuneIdStr = string.Empty;
		if(abilitySlot != null){
			abilityIdStr = abilitySlot.abilityInfo.id + string.Empty;
			abilitySlotIdStr = abilitySlot.slotInfo.id + string.Empty;
			
			if(abilitySlot.Ability.source != null){
				sourceRuneIdStr = abilitySlot.Ability.source.IUID + string.Empty;
			}
		}
			
		// Sends the IUID of the item now in the slot, so slot.Equipment must resolve to an item.
		APIUnequipItemFromSlot apiCall = new APIUnequipItemFromSlot(slot.Equipment.IUID.ToString(), playerCharacter.IUID.ToString(), slot.slotInfo.id.ToString(), abilityIdStr, abilitySlotIdStr, sourceRuneIdStr, OnEquipmentResponse);
			
		NetworkManager.Instance.Send(apiCall, false);
	}
	
	private void ParseResponse(string backendData){
		// Neither request method changes local state, so slot changes take effect only when a
		// successful response is parsed here.
		PlayerService.Instance.player.UpdatePlayer(PlayerRO.Parse(backendData));
	}
}
