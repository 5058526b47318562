/*
 * Decides which ability fills a character's ability slot when equipment changes, and reports the
 * result through OnAbilitySelectedEvent. Init records the character and finds the ability slot
 * from the item already equipped. SetNewAbility then takes one of three paths. For an item that is
 * neither armor nor a weapon, it reports at once with no ability. Once the select-button tutorial
 * is finished, it asks the player through the popup when both an old and a new ability exist.
 * Otherwise it falls back to the character's native ability of the slot's type. The abilitySlot
 * field is shared state: once found it is kept, and every non-null report clones it.
 */
using UnityEngine;

public class SelectAbilityForEquipmentController : MonoBehaviour {
	public delegate void OnAbilitySelectedHandler(PlayerEquipmentRO newEquipment, CharacterSlotAbilityRO ability);
	public event OnAbilitySelectedHandler OnAbilitySelectedEvent;

	public PlayerAbilityClusterRO newAbility;
	public PlayerAbilityClusterRO selectedAbility;
	
	PlayerEquipmentRO newEquipment; 
	
	PlayerRO player;
	CharacterSlotAbilityRO abilitySlot;
	PlayerCharacterRO character;

	/// <summary>
	/// Returns the slot's own ability when the slot is filled, otherwise the character's native
	/// ability of the slot's type. The result may be null.
	/// </summary>
	public PlayerAbilityClusterRO oldAbility { get { return GetOldAbility (); }}

	AbilityVO.AbilityType abilityType { get { 
			if (abilitySlot != null)
				return abilitySlot.slotInfo.ability_type;
			return AbilityVO.AbilityType.None;
		}
	}

	/// <summary>
	/// Builds a filled copy of the ability slot that points at the chosen ability and its source
	/// item. A null ability reports a null slot. A non-null ability needs abilitySlot to be set,
	/// because that slot is cloned.
	/// </summary>
	public void RaiseOnAbilitySelectedEvent (PlayerAbilityClusterRO characterAbility) {
		CharacterSlotAbilityRO characterSlotAbility = null;
		if (characterAbility != null) {
			characterSlotAbility = abilitySlot.Clone () as CharacterSlotAbilityRO;
			characterSlotAbility.ability_id = characterAbility.ability.id;
			characterSlotAbility.slot_state = CharacterSlotRO.SlotState.Fill;
			characterSlotAbility.ability_source_iuid = characterAbility.source.IUID;
		}

		if (OnAbilitySelectedEvent != null)
			OnAbilitySelectedEvent (newEquipment, characterSlotAbility);
	}

	public void Init (PlayerRO player, PlayerCharacterRO character, CharacterSlotEquipmentRO slot) {
		this.player = player;
		this.character = character;

		SetAbilitySlot (character, slot);
		newAbility = null;
	}

	/// <summary>
	/// The new equipment is consulted only while abilitySlot is still null, so a slot found from
	/// the equipped item at Init keeps priority.
	/// </summary>
	void SetAbilitySlot (PlayerCharacterRO character, CharacterSlotEquipmentRO charSlot, PlayerEquipmentRO newEquipment = null) {
		if ((charSlot != null) && (charSlot.slot_state == CharacterSlotRO.SlotState.Fill) && (charSlot.Equipment.Ability != null)) {  
			var oldAbility = charSlot.Equipment.Ability;
			abilitySlot = character.abilitySlots.Find (a => a.slotInfo.ability_type == oldAbility.ability.type);
		}

		if ((abilitySlot == null) && (newEquipment != null) && (newEquipment.Ability != null)) {
			var oldAbility = newEquipment.Ability;
			abilitySlot = character.abilitySlots.Find (a => a.slotInfo.ability_type == oldAbility.ability.type);
		}
	}

	public void SetNewAbility (PlayerEquipmentRO newEquipment) {
		this.newEquipment = newEquipment;

		// Items other than armor or weapons skip ability handling and report at once with a null
		// slot. A null item continues to the native-ability path.
		if ((newEquipment != null) && 
			(newEquipment.equipmentInfo.item_type != EquipmentInfoVO.ItemType.Armor) &&
			(newEquipment.equipmentInfo.item_type != EquipmentInfoVO.ItemType.Weapon)) {
				selectedAbility = null;
				RaiseOnAbilitySelectedEvent (null);
				return;
			}
		
		SetAbilitySlot (character, null, newEquipment);

		if (newEquipment != null)
			newAbility = newEquipment.Ability;

		CheckNewAbility ();
	}

	PlayerAbilityClusterRO GetOldAbility () {
		PlayerAbilityClusterRO playerAbility;
		if ((abilitySlot != null) && (abilitySlot.slot_state == CharacterSlotRO.SlotState.Fill)) {
			playerAbility = abilitySlot.Ability;
		} else {
			playerAbility = GetCharacterNativeAbility ();
		}
		return playerAbility;
	}

	bool HasOldAbility () {
		return abilitySlot.slot_state == CharacterSlotRO.SlotState.Fill;
	}

	void CheckNewAbility () {
		// Until the select-button lesson is finished, the popup is skipped and the character's
		// native ability is used.
		if ((newAbility != null) && (TutorialService.Instance.IsLessonFinished(SelectEquipmentClickSelectButtonTutorial.TutorialKey))) {
			ShowSelectAbilityDialog ();
			return;
		} else {
			UseAbilityFromCharacter ();
		}
	}

	void UseAbilityFromCharacter () {
		var playerAbility = GetCharacterNativeAbility ();

		if (playerAbility == null) {
			RaiseOnAbilitySelectedEvent (null);
			return;
		}

		RaiseOnAbilitySelectedEvent (playerAbility);
	}

	PlayerAbilityClusterRO GetCharacterNativeAbility () {
		var abilities = character.GetCharacterNativeAbilities ();

		if (abilities == null)
			return null;

		// Keeps only native abilities of the slot's type, and the first match wins. With no slot
		// found, the type is None.
		abilities = abilities.FindAll (a => a.ability.type == abilityType);
		if ((abilities == null) || (abilities.Count == 0))
			return null;

		return abilities[0];
	}

	void ShowSelectAbilityDialog () {
		LondonSelectAbilityForEquipmentDialog abilityDialog = null;
		// The popup opens only with both abilities; a slot with no ability takes the new one.
		if ((oldAbility != null) && (newAbility != null))
			abilityDialog = LondonSelectAbilityForEquipmentDialog.Init (this);
		else
			RaiseOnAbilitySelectedEvent (newAbility);
	}
}
