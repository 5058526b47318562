using System.Collections.Generic;

/// <summary>
/// Lists abilities a character can slot and sends ability-to-slot saves to the backend.
/// </summary>
public class AbilitySlotService : ApiHandleService<AbilitySlotService> {
	
	/// <summary>
	/// Result holds the current ability of every ability slot that has one, followed by one
	/// entry per ability granted by each rune equipped in an equipment slot.
	/// </summary>
	public List<PlayerAbilityClusterRO> GetAvailableCharacterAbilities(PlayerCharacterRO playerCharacter){
		List<PlayerAbilityClusterRO> availableAbilities = new List<PlayerAbilityClusterRO>();
		
		//Get all abilities from all character ability slots
		foreach(CharacterSlotAbilityRO slot in playerCharacter.abilitySlots){
			if(slot.abilityInfo != null)
				availableAbilities.Add(slot.Ability);
		}
		
		//Get all abilities from runes in character's equipment slots
		List<CharacterSlotEquipmentRO> railSlots = playerCharacter.equipmentSlots.FindAll(e => e.Equipment != null && e.Equipment.equipmentInfo != null && e.Equipment.equipmentInfo.item_type==EquipmentInfoVO.ItemType.Rune);
		foreach(CharacterSlotEquipmentRO slot in railSlots){
			//Get list of abilities for this rail
			List<AbilityVO> abilities = slot.Equipment.equipmentInfo.Abilities;
			foreach(AbilityVO ability in abilities){
				availableAbilities.Add(new PlayerAbilityClusterRO(slot.Equipment, ability));
			}
		}
		
		return availableAbilities;
	}
	
	/// <summary>
	/// Never returns null: when the character has no slot list or no slot matches the position, a
	/// new slot for that position is returned instead.
	/// </summary>
	public CharacterSlotAbilityRO GetSlot(PlayerCharacterRO playerCharacter, string slot_position){
		if(playerCharacter.abilitySlots==null){
			return new CharacterSlotAbilityRO(slot_position);
		}
		
		CharacterSlotAbilityRO slot = playerCharacter.abilitySlots.Find(s => s.slotInfo.slot_position == slot_position);
		
		//Returns null if couldn't find the slot with the specified position
		if(slot == null){
			slot = new CharacterSlotAbilityRO(slot_position);
		}
		
		return slot;
	}
	
	/// <summary>
	/// Callbacks are stored on the shared service, so a second call before the response arrives
	/// replaces the first caller's callbacks.
	/// </summary>
	public void SetAbilityToSlot(PlayerAbilityClusterRO ability, PlayerCharacterRO playerCharacter, CharacterSlotAbilityRO slot, params System.Action[] callbacks){
		this.requestCallbacks = callbacks;
		APISaveAbilityToSlot apiCall = new APISaveAbilityToSlot(ability.ability.id, ability.source.IUID.ToString(), playerCharacter.IUID.ToString(), slot.slotInfo.id + string.Empty, OnEquipmentResponse);
			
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
		}, "Error on set slot for ability", true);
	}
	
	
	/// <summary>
	/// The response holds the full player, which replaces local player state.
	/// </summary>
	private void ParseResponse(string backendData){
		PlayerService.Instance.player.UpdatePlayer(PlayerRO.Parse(backendData));
	}
}
