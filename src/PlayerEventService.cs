/*
 * Acts as a central hub of events for changes to the user, items, equipment, abilities, inventory,
 * slot state and currency balances. Each event has a matching Raise method that hands the before
 * and after values to subscribers. A Raise method with no subscribers does nothing.
 * RemoveAllSubscribes drops subscribers in bulk.
 */
using UnityEngine;

public class PlayerEventService : CSharpSingleton<PlayerEventService> {

	/// <summary>
	/// User handlers receive the user record from before the change and the one from after it.
	/// </summary>
	public delegate void OnUserModifiedHandler (UserRO oldUser, UserRO newUser);
	public event OnUserModifiedHandler OnCharacterInventoryCapacityChanged;
	public event OnUserModifiedHandler OnLeaderChanged;
	public event OnUserModifiedHandler OnStaminaChanged;
	public event OnUserModifiedHandler OnTrophiesChanged;
	public event OnUserModifiedHandler OnExpChanged;

	/// <summary>
	/// Item handlers receive the item as it was and as it is now. For an evolution, these can be a
	/// different item instance.
	/// </summary>
	public delegate void OnItemImprovedHandler(PlayerItemRO oldItem, PlayerItemRO newItem);
	public event OnItemImprovedHandler OnItemUpgraded;
	public event OnItemImprovedHandler OnItemEvolved;
	public event OnItemImprovedHandler OnItemExpChanged;
	public event OnItemImprovedHandler OnItemAmountChanged;
	public event OnItemImprovedHandler OnItemLockStatusChanged;

	/// <summary>
	/// Equipment handlers get the character, the affected slot, and the equipment that left and
	/// entered that slot.
	/// </summary>
	public delegate void OnEquipmentChangedHandler (PlayerCharacterRO character, CharacterSlotEquipmentRO slot, PlayerEquipmentRO oldEquipments, PlayerEquipmentRO currentEquipments);
	public event OnEquipmentChangedHandler OnEquipmentChanged;

	public delegate void OnAbilityChangedHandler ( PlayerCharacterRO character, CharacterSlotAbilityRO oldAbilitySlot, CharacterSlotAbilityRO newAbilitySlot);
	public event OnAbilityChangedHandler OnAbilityChanged;

	/// <summary>
	/// Despite the parameter names, both inventory events pass plain items, so the equipment event
	/// uses the same handler type.
	/// </summary>
	public delegate void OnInventoryChangedHandler (PlayerItemRO oldCharacter, PlayerItemRO newCharacter);
	public event OnInventoryChangedHandler OnInventoryCharacterChanged;
	public event OnInventoryChangedHandler OnInventoryEquipmentChanged;

	public delegate void OnSlotStateChangedHandler (CharacterSlotRO oldSlotState, CharacterSlotRO currentSlotState);
	public event OnSlotStateChangedHandler OnSlotStateChanged;

	/// <summary>
	/// All three currency events share this type, so each handler receives whole balance objects
	/// and reads the currency it needs.
	/// </summary>
	public delegate void OnBalanceUpdatedHandler (PlayerCurrencyRO oldBalance, PlayerCurrencyRO newBalance);
	public event OnBalanceUpdatedHandler OnHardCurrencyUpdated;
	public event OnBalanceUpdatedHandler OnSoftCurrency1Updated;
	public event OnBalanceUpdatedHandler OnSoftCurrency2Updated;

	/// <summary>
	/// Clears subscribers of the inventory capacity event and of every item, equipment, ability,
	/// inventory, slot and currency event. The leader, stamina, trophies and exp events are not
	/// assigned here.
	/// </summary>
	public void RemoveAllSubscribes(){
		OnCharacterInventoryCapacityChanged = null;
		OnItemUpgraded = null;
		OnItemEvolved = null;
		OnItemExpChanged = null;
		OnItemAmountChanged = null;
		OnItemLockStatusChanged = null;
		OnEquipmentChanged =null;
		OnAbilityChanged = null;
		OnInventoryCharacterChanged = null;
		OnInventoryEquipmentChanged = null;
		OnSlotStateChanged = null;
		OnHardCurrencyUpdated = null;
		OnSoftCurrency1Updated = null;
		OnSoftCurrency2Updated = null;
	}

	/// <summary>
	/// Invoking the event runs handlers in subscription order, and an exception thrown by one
	/// handler stops the handlers after it.
	/// </summary>
	public void RaiseCharacterInventoryCapacityChanged (UserRO oldUser, UserRO newUser){
		if (OnCharacterInventoryCapacityChanged != null) {
			OnCharacterInventoryCapacityChanged (oldUser, newUser);
		}
	}

	public void RaiseLeaderChanged (UserRO oldUser, UserRO newUser)
	{
		if (OnLeaderChanged != null) {
			OnLeaderChanged (oldUser, newUser);
		}
	}

	public void RaiseStaminaChanged (UserRO oldUser, UserRO newUser)
	{
		if (OnStaminaChanged != null) {
			OnStaminaChanged (oldUser, newUser);
		}
	}

	public void RaiseTrophiesChanged (UserRO oldUser, UserRO newUser)
	{
		if (OnTrophiesChanged != null) {
			OnTrophiesChanged (oldUser, newUser);
		}
	}

	public void RaiseExpChanged (UserRO oldUser, UserRO newUser)
	{
		if (OnExpChanged != null) {
			OnExpChanged (oldUser, newUser);
		}
	}

	public void RaiseItemUpgraded(PlayerItemRO oldItem, PlayerItemRO updatedItem)
	{
		if (OnItemUpgraded != null) {
			OnItemUpgraded (oldItem, updatedItem);
		}
	}	
	public void RaiseItemEvolved(PlayerItemRO oldItem, PlayerItemRO updatedItem)
	{
		if (OnItemEvolved != null) {
			OnItemEvolved (oldItem, updatedItem);
		}
	}
	public void RaiseItemExpChanged(PlayerItemRO oldItem, PlayerItemRO UpdatedItem)
	{
		if (OnItemExpChanged != null) {
			OnItemExpChanged (oldItem, UpdatedItem);
		}
	}
	public void RaiseItemAmountChanged(PlayerItemRO oldItem, PlayerItemRO UpdatedItem)
	{
		if (OnItemAmountChanged != null) {
			OnItemAmountChanged (oldItem, UpdatedItem);
		}
	}	
	public void RaiseItemLockStatusChanged(PlayerItemRO oldItem, PlayerItemRO newItem)
	{
		if (OnItemLockStatusChanged != null) {
			OnItemLockStatusChanged (oldItem, newItem);
		}
	}	

	public void RaiseEquipmentChangedHandler(PlayerCharacterRO character , CharacterSlotEquipmentRO slot, PlayerEquipmentRO oldEquipments, PlayerEquipmentRO currentEquipments)
	{
		if (OnEquipmentChanged != null) {
			OnEquipmentChanged (character,slot,oldEquipments, currentEquipments);
		}
	}
	public void RaiseAbilityChangedHandler(PlayerCharacterRO character , CharacterSlotAbilityRO oldAbilitySlot, CharacterSlotAbilityRO newAbilitySlot)
	{
		if (OnAbilityChanged != null) {
			OnAbilityChanged (character,oldAbilitySlot, newAbilitySlot);
		}
	}

	public void RaiseInventoryCharacterChanged(PlayerItemRO oldCharacter, PlayerItemRO newCharacter)
	{
		if (OnInventoryCharacterChanged != null) {
			OnInventoryCharacterChanged (oldCharacter, newCharacter);
		}
	}	
	public void RaiseInventoryEquipmentChanged(PlayerItemRO oldEquipment, PlayerItemRO newEquipment)
	{
		if (OnInventoryEquipmentChanged != null) {
			OnInventoryEquipmentChanged (oldEquipment, newEquipment);
		}
	}	


	public void RaiseSlotStateChanged(CharacterSlotRO oldSlotState, CharacterSlotRO currentSlotState)
	{
		if (OnSlotStateChanged != null) {
			OnSlotStateChanged (oldSlotState, currentSlotState);
		}
	}

	public void RaiseHardCurrencyUpdated(PlayerCurrencyRO oldBalance, PlayerCurrencyRO newBalance)
	{
		if (OnHardCurrencyUpdated != null) {
			OnHardCurrencyUpdated (oldBalance, newBalance);
		}
	}
	public void RaiseSoftCurrency1Updated(PlayerCurrencyRO oldBalance, PlayerCurrencyRO newBalance)
	{
		if (OnSoftCurrency1Updated != null) {
			OnSoftCurrency1Updated (oldBalance, newBalance);
		}
	}
	public void RaiseSoftCurrency2Updated(PlayerCurrencyRO oldBalance, PlayerCurrencyRO newBalance)
	{
		if (OnSoftCurrency2Updated != null) {
			OnSoftCurrency2Updated (oldBalance, newBalance);
		}
	}
}
