/*
 * Models a character the player owns, with its equipment and ability slots. Setting
 * equipment_slots updates the inventory service's carrier table, which records the character
 * holding each item. Reading abilitySlots marks filled slots empty when their source item no
 * longer backs them. Stats add the equipment in filled slots to the base item stats, and GetPower
 * compares the totals against the character's baselines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerCharacterRO : PlayerItemRO
{
	[Obsolete]
	public int owner_id;

	public bool isHelper;

	public List<CharacterSlotEquipmentRO> equipmentSlots { get; private set; }

	/// <summary>
	/// For each slot that holds an item, the carrier table is updated. An item already in the table
	/// with an amount below 1 is removed from it. An item not yet in the table with an amount of at
	/// least 1 gets this character as its carrier. An item that is already listed with an amount of
	/// 1 or more keeps its existing carrier.
	/// </summary>
	public List<CharacterSlotEquipmentRO> equipment_slots{
		set{
			equipmentSlots = value;
			foreach (var slot in equipmentSlots) {
				if (slot.Equipment == null) {
					continue;
				}

				if (CSharpSingleton<InventoryService>.Instance.equipmentCarriers.ContainsKey (slot.Equipment)) { 
					if (slot.Equipment.Amount < 1) {
						CSharpSingleton<InventoryService>.Instance.equipmentCarriers.Remove (slot.Equipment);
					}
				} else {
					if (slot.Equipment.Amount >= 1) {
						CSharpSingleton<InventoryService>.Instance.equipmentCarriers [slot.Equipment] = this;
					}
				}
			}
		}
	}

	public List<CharacterSlotAbilityRO> abilitySlots{
		get{
			if (ability_slots == null) {
				return null;
			}

            // This getter changes slot state as it reads. A filled slot with a null source becomes
            // empty. So does a slot whose source is another item that is neither equipped on this
            // character nor lists that ability. Sources with this character's own iuid are never
            // emptied here.
            foreach (var ability_slot in ability_slots){
                if(ability_slot.slot_state == CharacterSlotRO.SlotState.Fill)
                {
                    var sourceItem = ability_slot.sourceItem;
                    if (sourceItem == null) 
                    {
                        ability_slot.slot_state = CharacterSlotRO.SlotState.Empty;
                    }
                    else 
                    {
                        if (equipmentSlots != null && sourceItem != null && sourceItem.iuid != iuid && equipmentSlots.Find(e => e.Equipment != null && e.Equipment.iuid == sourceItem.iuid) == null
                            && sourceItem.itemInfo.Abilities.Find(a => a.id == ability_slot.abilityInfo.id) == null)
                        {
                            ability_slot.slot_state = CharacterSlotRO.SlotState.Empty;
                        }
                    }
                }
			}
			return ability_slots;
		}
	}

	public List<CharacterSlotAbilityRO> ability_slots{ private get; set; }

	public List<PlayerAbilityClusterRO> GetAllAbilities(bool includeRunes = true){
		List<PlayerAbilityClusterRO> abilities = new List<PlayerAbilityClusterRO> ();

		// When includeRunes is false, rune slots are skipped. Native abilities are appended last,
		// so equipment abilities come first in the list.
		foreach (var equipmentSlot in equipmentSlots) {
			if (equipmentSlot.Equipment == null) {
				continue;
			}
			if (!includeRunes && equipmentSlot.slotInfo.item_type == EquipmentInfoVO.ItemType.Rune) {
				continue;
			}
			abilities.AddRange (PlayerAbilityClusterRO.GetPlayerAbilities (equipmentSlot.Equipment.equipmentInfo.Abilities,
				PlayerAbilityClusterRO.SourceType.Equipment, equipmentSlot.Equipment, this));
		}
			
		abilities.AddRange (GetCharacterNativeAbilities ());
		return abilities;
	}

	public List<PlayerAbilityClusterRO> GetCharacterNativeAbilities(){
		return PlayerAbilityClusterRO.GetPlayerAbilities(characterInfo.Abilities, PlayerAbilityClusterRO.SourceType.Character, this, this);
	}

	public bool IsAbilityEquiped(AbilityVO abilityInfo, PlayerItemRO sourceItem)
	{
		// Because it reads abilitySlots, this check first runs the emptying pass over the slots.
		var result = abilitySlots.Find (a => a.slot_state == CharacterSlotRO.SlotState.Fill && a.abilityInfo.id == abilityInfo.id && a.sourceItem.iuid == sourceItem.iuid);
		return (result != null);
	}

	public CharacterInfoVO characterInfo {
		get {
			return (CharacterInfoVO)itemInfo;
		}
	}

	[Obsolete]
	public string character_id{
		set{
			character_cms_id = value;
		}
	}

	public bool IsEquipAnyEquipment(){
		var result = equipmentSlots.Find (e => e.slot_state == CharacterSlotRO.SlotState.Fill);
		return (result != null);
	}

	public string character_cms_id{
		set{
			if (!string.IsNullOrEmpty (value)) {
				// An unknown id logs an error and leaves itemInfo null, so characterInfo then
				// returns null.
				itemInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find (info => info.id == value);
				if (itemInfo == null) {
					ConsoleLog.LogError ("characters " + value + " NOT found at CMS!");
				}
			}
		}
	}

	public override Stats GetExtraStats ()
	{
		Stats extraStats = new Stats ();

		extraStats = extraStats + GetEqipmentStats ();
		extraStats.damageType = characterInfo.damage_type;

		return extraStats;
	}

	Stats GetEqipmentStats()
	{
		Stats equipmentStats = new Stats();

		if (equipmentSlots != null)
		{
			foreach (CharacterSlotEquipmentRO sl in equipmentSlots )
			{
				if (sl.slot_state == CharacterSlotRO.SlotState.Fill) {
					equipmentStats = equipmentStats + sl.Equipment.TotalStats;
				}
			}
		}
		return equipmentStats;
	}

	override protected Stats GetTotalStats(){
		Stats result = base.GetTotalStats ();
		result.damageType = characterInfo.damage_type;
		return result;
	}

	override public PlayerItemRO GetNextEvolution ()
	{
		if (!string.IsNullOrEmpty (itemInfo.next_evolution)) {
			var nextEvolution = base.GetNextEvolution () as PlayerCharacterRO;

			// The clone takes the next evolution's CMS entry. The cached base stats and sell price
			// copied from the original are then cleared, so they are recomputed from the new info.
			nextEvolution.character_cms_id = nextEvolution.itemInfo.next_evolution;

			nextEvolution.ResetLevelDependedVariables ();
			return nextEvolution;
		}

		return null;
	}

	[Obsolete]
	public string level_id{
		get{
			return characterInfo.id + "|" + Level;
		}
	}

	public bool IsBelongToUser ()
	{
		return !string.IsNullOrEmpty(iuid);
	}

	public bool IsLeader(){
		return (IsBelongToUser() && iuid.Equals(ApiHandleService<PlayerService>.Instance.player.user.leader));
	}

	public Stats GetAllStats()
	{
		return TotalStats;
	}

	public float GetPower()
	{
		Stats allStats = GetAllStats();

		float hihtpointPower = 0.0f;
		// A ratio whose baseline is 0 stays 0, but the sum is still divided by 3. For example, hit
		// points 200 against a baseline of 100, attack 50 against 100 and a defense baseline of 0
		// give (2 + 0.5 + 0) / 3 ≈ 0.83.
		if (characterInfo.baseline_hitpoints != 0) {
			hihtpointPower = (float)allStats.hitPoint / (float)characterInfo.baseline_hitpoints;
		}

		float attackPower = 0.0f;
		if (characterInfo.baseline_attack != 0){
			attackPower = (float)allStats.Attack / (float)characterInfo.baseline_attack;
		}

		float defensePower = 0.0f;
		if (characterInfo.baseline_defense != 0){
			defensePower = (float)allStats.Defense / (float)characterInfo.baseline_defense;
		}

		return (hihtpointPower + attackPower + defensePower) / 3.0f;
	}
}
