/// <summary>
/// Merges a freshly received player snapshot into the existing one in place, field by field, and
/// raises a PlayerEventService event for each change it applies. UpdatePlayer runs four passes in a
/// fixed order: user fields, characters, equipment, then currency. In most places a null or absent
/// value in the new snapshot means "not sent" and leaves the old value alone, so partial snapshots
/// merge without wiping data. Items are matched by iuid and slots by slotInfo.id, and the old
/// object is cloned before each change so listeners receive a before-and-after pair.
/// </summary>
public class PlayerMerger: CSharpSingleton<PlayerMerger> {
    /// <summary>
    /// Each pass mutates oldPlayer directly, and objects from newPLayer can end up inside it,
    /// because new characters and equipment are added by reference.
    /// </summary>
    public void UpdatePlayer(PlayerRO oldPlayer, PlayerRO newPLayer) {
        UpdateUser(oldPlayer, newPLayer);
        UpdateCharacters(oldPlayer, newPLayer);
        UpdateEquipments(oldPlayer, newPLayer);
        UpdateCurrency(oldPlayer, newPLayer);
    }
    
    /// <summary>
    /// Struct overload. A null newValue counts as not sent, so outValue keeps oldValue and false is
    /// returned. Otherwise a change is reported when oldValue is null or differs by Equals.
    /// Example: old 5 and new 7 give out 7 and true, while old 5 and new null give out 5 and false.
    /// </summary>
    private bool UpdateIfChanged<T>(T? oldValue, T? newValue, out T? outValue) where T: struct {
        var valueChanged = newValue != null && (!oldValue.HasValue || !oldValue.Value.Equals(newValue.Value));
        
        if (valueChanged) {
            outValue = newValue;
        } else {
            outValue = oldValue;
        }
        
        return valueChanged;
    }
    
    /// <summary>
    /// Class overload with the same rule. Equals is called on oldValue, so for strings it compares
    /// content: leader "a" against "a" is no change.
    /// </summary>
    private bool UpdateIfChanged<T>(T oldValue, T newValue, out T outValue) where T: class {
        var valueChanged = newValue != null && (oldValue == null || !oldValue.Equals(newValue));
        
        if (valueChanged) {
            outValue = newValue;
        } else {
            outValue = oldValue;
        }
        
        return valueChanged;
    }

    private void UpdateUser(PlayerRO currentPlayer, PlayerRO newPlayer) {
        if (currentPlayer == null || newPlayer == null || currentPlayer.user == null || newPlayer.user == null) {
            return;
        }

        // One snapshot is taken before any field is written. Every event below therefore receives
        // the user as it was before this whole merge, not just before its own field changed.
        var oldClone = currentPlayer.user.Clone();
        
        // The out argument writes straight back into the field, so merging and change detection
        // happen in one call.
        if (UpdateIfChanged<int>(currentPlayer.user.character_capacity, newPlayer.user.character_capacity, out currentPlayer.user.character_capacity)) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseCharacterInventoryCapacityChanged(oldClone, currentPlayer.user);
        }

        if (UpdateIfChanged<string>(currentPlayer.user.leader, newPlayer.user.leader, out currentPlayer.user.leader)) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseLeaderChanged(oldClone, currentPlayer.user);
        }

        if (UpdateIfChanged<int>(currentPlayer.user.stamina, newPlayer.user.stamina, out currentPlayer.user.stamina)) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseStaminaChanged(oldClone, currentPlayer.user);
        }

        // A timestamp change raises the same stamina event. If both stamina and stamina_timestamp
        // change, the stamina event fires twice.
        if (UpdateIfChanged<System.DateTime>(currentPlayer.user.stamina_timestamp, newPlayer.user.stamina_timestamp, out currentPlayer.user.stamina_timestamp)) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseStaminaChanged(oldClone, currentPlayer.user);
        }

        if (UpdateIfChanged<int>(currentPlayer.user.trophies, newPlayer.user.trophies, out currentPlayer.user.trophies)) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseTrophiesChanged(oldClone, currentPlayer.user);
        }
        
        // Experience and equipment capacity are merged without raising any event.
        UpdateIfChanged<int>(currentPlayer.user.exp, newPlayer.user.exp, out currentPlayer.user.exp);
        UpdateIfChanged<int>(currentPlayer.user.equipment_capacity, newPlayer.user.equipment_capacity, out currentPlayer.user.equipment_capacity);

        // This field always should be updated by server
        if (newPlayer.user.teams != null) {
            // The list is replaced as a whole reference rather than merged entry by entry. A null
            // list in the new snapshot keeps the old one.
            currentPlayer.user.teams = newPlayer.user.teams;
        }
    }

    private void UpdateCurrency(PlayerRO oldPlayer, PlayerRO newPLayer) {
        if (newPLayer == null || newPLayer.balance == null) {
            return;
        }

        // With no old balance, a copy of the new balance with all three currencies nulled is
        // installed. Each currency step below then sees a missing old value and raises its event.
        // Example: old balance null and new soft_currency1 100 raise SoftCurrency1Updated from a
        // null field to 100.
        if (oldPlayer.balance == null) {
            var emptyBalance = newPLayer.balance.Clone() as PlayerCurrencyRO;
            emptyBalance.soft_currency1 = null;
            emptyBalance.soft_currency2 = null;
            emptyBalance.hard_currency = null;
            oldPlayer.balance = emptyBalance;
        }

        UpdateSoftCurrency1(oldPlayer.balance, newPLayer.balance);
        UpdateSoftCurrency2(oldPlayer.balance, newPLayer.balance);
        UpdateHardCurrency(oldPlayer.balance, newPLayer.balance);
    }

    /// <summary>
    /// An empty or missing list means no character data was sent. Characters absent from the new
    /// list stay untouched, because removal only happens through an explicit amount of 0.
    /// </summary>
    private void UpdateCharacters(PlayerRO oldPlayer, PlayerRO newPLayer) {
        if (newPLayer.characters == null || newPLayer.characters.Count == 0) {
            return;
        }

        foreach (var newCharacter in newPLayer.characters) {
            // A miss on iuid marks the character as new for the check below.
            var currentCharacter = oldPlayer.characters.Find(character => character.iuid == newCharacter.iuid);

            if (CheckIfCharacterIsNew(oldPlayer, currentCharacter, newCharacter)) {
                // If this character is new, continue processing in other characters.
                continue;
            } else if (CheckIfCharacterWasRemoved(oldPlayer, currentCharacter, newCharacter)) {
                // If this character should be removed from inventory, continue processing in other characters.
                continue;
            } else {
                // Evolution and upgrade both copy exp themselves, so the exp step runs only when
                // neither applied. Example: level 3 to 4 with exp 50 to 10 raises ItemUpgraded
                // only, not ItemExpChanged.
                if (!UpdateCharEvolveItem(currentCharacter, newCharacter) && !UpdateCharUpgrade(currentCharacter, newCharacter)) {
                    UpdateCharExp(currentCharacter, newCharacter);
                }
                // The slot, lock and amount steps run whatever the level outcome was.
                UpdateCharEquipmentSlots(currentCharacter, newCharacter);
                UpdateCharAbilitySlots(currentCharacter, newCharacter);
                UpdateItemLock(currentCharacter, newCharacter);
                UpdateItemAmount(currentCharacter, newCharacter);
            }
        }
    }

    /// <summary>
    /// Mirrors UpdateCharacters for equipment and reuses the same item-level steps, but has no slot
    /// handling.
    /// </summary>
    private void UpdateEquipments(PlayerRO oldPlayer, PlayerRO newPlayer) {
        if (newPlayer.equipments == null || newPlayer.equipments.Count == 0) {
            return;
        }

        foreach (var newEquipment in newPlayer.equipments) {
            var currentEquipment = oldPlayer.equipments.Find(equip => equip.iuid == newEquipment.iuid);

            if (CheckIfEquipmentIsNew(oldPlayer, currentEquipment, newEquipment)) {
                // If this equipment is new, continue processing in other equipments.
                continue;
            } else if (CheckIfEquipmentWasRemoved(oldPlayer, currentEquipment, newEquipment)) {
                // If this equipment should be removed from inventory, continue processing in other equipments.
                continue;
            } else {
                if (!UpdateCharEvolveItem(currentEquipment, newEquipment) && !UpdateCharUpgrade(currentEquipment, newEquipment)) {
                    UpdateCharExp(currentEquipment, newEquipment);
                }
                UpdateItemLock(currentEquipment, newEquipment);
                UpdateItemAmount(currentEquipment, newEquipment);
            }
        }
    }

    /// <summary>
    /// A null raw soft_currency1 field means not sent. The change test compares the SoftCurrency1
    /// property values.
    /// </summary>
    private void UpdateSoftCurrency1(PlayerCurrencyRO currentBalance, PlayerCurrencyRO newBalance) {
        if (newBalance.soft_currency1 == null) {
            return;
        }

        if (currentBalance == null || currentBalance.soft_currency1 == null || newBalance.SoftCurrency1 != currentBalance.SoftCurrency1) {
            var oldClone = currentBalance.Clone();
            currentBalance.soft_currency1 = newBalance.soft_currency1;

            CSharpSingleton<PlayerEventService>.Instance.RaiseSoftCurrency1Updated(oldClone, currentBalance);
        }
    }

    /// <summary>
    /// Same rule as soft currency 1, applied to soft_currency2.
    /// </summary>
    private void UpdateSoftCurrency2(PlayerCurrencyRO currentBalance, PlayerCurrencyRO newBalance) {
        if (newBalance.soft_currency2 == null) {
            return;
        }

        if (currentBalance == null || currentBalance.soft_currency2 == null || newBalance.SoftCurrency2 != currentBalance.SoftCurrency2) {
            var oldClone = currentBalance.Clone();
            currentBalance.soft_currency2 = newBalance.soft_currency2;

            CSharpSingleton<PlayerEventService>.Instance.RaiseSoftCurrency2Updated(oldClone, currentBalance);
        }
    }
    /// <summary>
    /// Same rule as the soft currencies, applied to hard_currency.
    /// </summary>
    private void UpdateHardCurrency(PlayerCurrencyRO currentBalance, PlayerCurrencyRO newBalance) {
        if (newBalance.hard_currency == null) {
            return;
        }
        
        if (currentBalance == null || currentBalance.hard_currency == null || newBalance.HardCurrency != currentBalance.HardCurrency) {
            var oldClone = currentBalance.Clone();
            currentBalance.hard_currency = newBalance.hard_currency;

            CSharpSingleton<PlayerEventService>.Instance.RaiseHardCurrencyUpdated(oldClone, currentBalance);
        }
    }
    
    /// <summary>
    /// Adds the new snapshot's object itself, and the event gets null as its old value. A new entry
    /// is added even when its amount is 0, because this check runs before the removal check.
    /// </summary>
    private bool CheckIfCharacterIsNew(PlayerRO oldPlayer, PlayerCharacterRO oldPlayerItem, PlayerCharacterRO newPlayerItem) {
        if (oldPlayerItem == null) {
            oldPlayer.characters.Add(newPlayerItem);
            CSharpSingleton<PlayerEventService>.Instance.RaiseInventoryCharacterChanged(oldPlayerItem, newPlayerItem);
            return true;
        }

        return false;
    }

    private bool CheckIfCharacterWasRemoved(PlayerRO oldPlayer, PlayerCharacterRO currentPlayerItem, PlayerCharacterRO newPlayerItem) {
        // Only an explicitly sent amount of 0 removes the item; a null amount means not sent. This
        // is reached only when a matching old item exists.
        if (newPlayerItem.amount != null && newPlayerItem.Amount == 0) {
            // remove character

            var oldClone = currentPlayerItem.Clone() as PlayerCharacterRO;

            // The amount is set to 0 before removal, so the item passed to InventoryService and to
            // ItemAmountChanged already shows the final count.
            currentPlayerItem.amount = newPlayerItem.amount;
            CSharpSingleton<InventoryService>.Instance.RemoveCharacter(oldPlayer, currentPlayerItem);

            // events
            CSharpSingleton<PlayerEventService>.Instance.RaiseInventoryCharacterChanged(oldClone, null);
            CSharpSingleton<PlayerEventService>.Instance.RaiseItemAmountChanged(oldClone, currentPlayerItem);

            return true;
        }

        return false;
    }
    
    private bool CheckIfEquipmentIsNew(PlayerRO oldPlayer, PlayerEquipmentRO oldEquipItem, PlayerEquipmentRO newEquipItem) {
        if (oldEquipItem == null) {
            oldPlayer.equipments.Add(newEquipItem);
            CSharpSingleton<PlayerEventService>.Instance.RaiseInventoryEquipmentChanged(oldEquipItem, newEquipItem);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule as character removal: an explicit amount of 0 removes the matched item through
    /// InventoryService.
    /// </summary>
    private bool CheckIfEquipmentWasRemoved(PlayerRO oldPlayer, PlayerEquipmentRO currentEquipItem, PlayerEquipmentRO newEquipItem) {
        if (newEquipItem.amount != null && newEquipItem.Amount == 0) {
            var oldClone = currentEquipItem.Clone() as PlayerEquipmentRO;
            
            currentEquipItem.amount = newEquipItem.amount;
            CSharpSingleton<InventoryService>.Instance.RemoveEquipment(oldPlayer, currentEquipItem);
            
            // events
            CSharpSingleton<PlayerEventService>.Instance.RaiseInventoryEquipmentChanged(oldClone, null);
            CSharpSingleton<PlayerEventService>.Instance.RaiseItemAmountChanged(oldClone, currentEquipItem);
            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Compares the Level properties. On a difference it also takes exp from the new item, since
    /// the exp step is skipped after an upgrade, and then resets the level-dependent values.
    /// </summary>
    private bool UpdateCharUpgrade(PlayerItemRO currentPlayerItem, PlayerItemRO newPlayerItem) {
        if (newPlayerItem.level == null) {
            return false;
        }

        if (currentPlayerItem.Level != newPlayerItem.Level) {
            var oldClone = currentPlayerItem.Clone();
            currentPlayerItem.level = newPlayerItem.level;
            currentPlayerItem.exp = newPlayerItem.exp;
            currentPlayerItem.ResetLevelDependedVariables();

            CSharpSingleton<PlayerEventService>.Instance.RaiseItemUpgraded(oldClone, currentPlayerItem);
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// A null exp means not sent. Otherwise the Exp property values decide whether to copy and
    /// raise ItemExpChanged.
    /// </summary>
    private bool UpdateCharExp(PlayerItemRO currentPlayerItem, PlayerItemRO newPlayerItem) {
        if (newPlayerItem.exp == null) {
            return false;
        }

        if (currentPlayerItem.Exp != newPlayerItem.Exp) {
            var oldClone = currentPlayerItem.Clone();
            currentPlayerItem.exp = newPlayerItem.exp;

            CSharpSingleton<PlayerEventService>.Instance.RaiseItemExpChanged(oldClone, currentPlayerItem);
            return true;
        }

        return false;
    }

    private void UpdateItemAmount(PlayerItemRO currentPlayerItem, PlayerItemRO newPlayerItem) {
        if (newPlayerItem.amount == null) {
            return;
        }

        if (currentPlayerItem.Amount != newPlayerItem.Amount) {
            var oldClone = currentPlayerItem.Clone();
            currentPlayerItem.amount = newPlayerItem.amount;

            CSharpSingleton<PlayerEventService>.Instance.RaiseItemAmountChanged(oldClone, currentPlayerItem);
        }
    }
    
    private void UpdateItemLock(PlayerItemRO currentPlayerItem, PlayerItemRO newPlayerItem) {
        // LockType.None in the new item is treated as not sent, so this step can never set a lock
        // state to None.
        if (newPlayerItem.lockState == PlayerItemRO.LockType.None) {
            return;
        }

        if (currentPlayerItem.lockState != newPlayerItem.lockState) {
            var oldClone = currentPlayerItem.Clone();
            currentPlayerItem.lockState = newPlayerItem.lockState;

            CSharpSingleton<PlayerEventService>.Instance.RaiseItemLockStatusChanged(oldClone, currentPlayerItem);
        }
    }

    /// <summary>
    /// Evolution is recognised when the new itemInfo id equals the current item's next_evolution.
    /// Items with an empty next_evolution never evolve here.
    /// </summary>
    private bool UpdateCharEvolveItem(PlayerItemRO currentPlayerItem, PlayerItemRO newPlayerItem) {
        if (string.IsNullOrEmpty(currentPlayerItem.itemInfo.next_evolution)) {
            return false;
        }

        if (newPlayerItem.itemInfo == null) {
            return false;
        }

        if (currentPlayerItem.itemInfo.next_evolution == newPlayerItem.itemInfo.id) {
            var oldClone = currentPlayerItem.Clone();
            // The whole itemInfo is swapped and level and exp are copied. Level-dependent values
            // are then reset.
            currentPlayerItem.itemInfo = newPlayerItem.itemInfo;
            currentPlayerItem.exp = newPlayerItem.exp;
            currentPlayerItem.level = newPlayerItem.Level;
            currentPlayerItem.ResetLevelDependedVariables();
            
            CSharpSingleton<PlayerEventService>.Instance.RaiseItemEvolved(oldClone, currentPlayerItem);
            
            return true;
        }
        
        return false;
    }

    private void UpdateCharEquipmentSlots(PlayerCharacterRO oldCharacter, PlayerCharacterRO newcharacter) {
        if (newcharacter.equipmentSlots == null || newcharacter.equipmentSlots.Count == 0) {
            return;
        }

        foreach (var newSlot in newcharacter.equipmentSlots) {
            // Slots are matched by slotInfo.id. A slot missing from the old character is only
            // logged and not added.
            var oldSlot = oldCharacter.equipmentSlots.Find(equip => equip.slotInfo.id == newSlot.slotInfo.id);

            if (oldSlot == null) {
                ConsoleLog.LogWarning("[Player Updator] New entity for slot have been added!");
            } else {
                UpdateEquipmentSlotContent(oldCharacter, oldSlot, newSlot);
            }
        }
    }
    
    private void UpdateEquipmentSlotContent(PlayerCharacterRO currentCharacter, CharacterSlotEquipmentRO currentSlot, CharacterSlotEquipmentRO newSlot) {
        // Returns early when both slots hold equipment with the same iuid, or when both are empty.
        // In every other case the equipment and slot_state are copied over.
        if (currentSlot.Equipment != null && newSlot.Equipment != null && currentSlot.Equipment.iuid == newSlot.Equipment.iuid || currentSlot.Equipment == null && newSlot.Equipment == null) {
            return;
        }

        var oldClone = currentSlot.Clone() as CharacterSlotEquipmentRO;

        currentSlot.Equipment = newSlot.Equipment;
        currentSlot.slot_state = newSlot.slot_state;

        // When a filled slot becomes empty, the equipment it held, read from the clone, is removed
        // from InventoryService's equipmentCarriers.
        if (oldClone.slot_state == CharacterSlotRO.SlotState.Fill && currentSlot.slot_state == CharacterSlotRO.SlotState.Empty) {
            CSharpSingleton<InventoryService>.Instance.equipmentCarriers.Remove(oldClone.Equipment);
        }

        if (oldClone.slot_state != currentSlot.slot_state) {
            CSharpSingleton<PlayerEventService>.Instance.RaiseSlotStateChanged(oldClone, currentSlot);
        }

        // Raised for every change past the early return, even when the slot state stayed the same.
        CSharpSingleton<PlayerEventService>.Instance.RaiseEquipmentChangedHandler(currentCharacter, currentSlot, oldClone.Equipment, currentSlot.Equipment);
    }

    private void UpdateCharAbilitySlots(PlayerCharacterRO oldCharacter, PlayerCharacterRO newcharacter) {
        if (newcharacter.abilitySlots == null || newcharacter.abilitySlots.Count == 0) {
            return;
        }

        foreach (var newSlot in newcharacter.abilitySlots) {
            var oldSlot = oldCharacter.abilitySlots.Find(ability => ability.slotInfo.id == newSlot.slotInfo.id);

            if (oldSlot == null) {
                ConsoleLog.LogWarning("[Player Updator] New entity for slot have been added!");
            } else {
                // UpdateSlotStatus runs first. By the time the content step runs, the current
                // slot_state already equals the new one, and the clone taken there holds the new
                // state.
                UpdateSlotStatus(oldSlot, newSlot);
                UpdateAbilitySlotContent(oldCharacter, oldSlot, newSlot);
            }
        }
    }
    
    private void UpdateAbilitySlotContent(PlayerCharacterRO currentCharacter, CharacterSlotAbilityRO currentSlot, CharacterSlotAbilityRO newSlot) {
        // There are three skip cases: both slots carry an ability with the same source item iuid;
        // both have source items but no ability; or the slot is empty in both.
        if (currentSlot.Ability != null && newSlot.Ability != null && currentSlot.sourceItem != null && newSlot.sourceItem != null && currentSlot.sourceItem.iuid == newSlot.sourceItem.iuid || currentSlot.sourceItem != null && newSlot.sourceItem != null && currentSlot.Ability == null && newSlot.Ability == null || currentSlot.slot_state == CharacterSlotRO.SlotState.Empty && currentSlot.slot_state == newSlot.slot_state) {
            return;
        }

        var oldClone = currentSlot.Clone() as CharacterSlotAbilityRO;

        currentSlot.slot_state = newSlot.slot_state;
        // Without an ability on the new slot, the current slot's ability is cleared too.
        currentSlot.ability_id = newSlot.Ability.ability != null ? newSlot.Ability.ability.id : null;
        currentSlot.ability_source_iuid = newSlot.ability_source_iuid;

        CSharpSingleton<PlayerEventService>.Instance.RaiseAbilityChangedHandler(currentCharacter, oldClone, currentSlot);
    }
    
    /// <summary>
    /// Copies only slot_state and raises SlotStateChanged when it differs.
    /// </summary>
    private void UpdateSlotStatus(CharacterSlotRO currentSlot, CharacterSlotRO newSlot) {
        if (currentSlot.slot_state != newSlot.slot_state) {
            var oldClone = currentSlot.Clone();
            currentSlot.slot_state = newSlot.slot_state;

            CSharpSingleton<PlayerEventService>.Instance.RaiseSlotStateChanged(oldClone, currentSlot);
        }
    }
}
