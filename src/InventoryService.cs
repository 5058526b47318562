/*
 * Keeps a singleton index of items by unique id and answers inventory questions on top of
 * PlayerService's player data. Id lookups go through the index, while character and equipment
 * searches scan the local player's lists first and then each other player. Removal takes items out
 * of both the player's list and the index, and removing a character also removes the equipment in
 * its slots. Sorting returns new lists ordered by InventorySorting comparisons, and the capacity
 * checks compare counts against the user's capacity and the game config limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class InventoryService : CSharpSingleton<InventoryService>
{
    private SortingDirection characterSortingDirection = SortingDirection.Descending;
    private CharacterSortingOptions characterSorting;
    /// <summary>
    /// Maps an equipped item to the character carrying it. It is read by
    /// GetPlayerCharacterByEquipment, and nothing in this class adds to it.
    /// </summary>
    public Dictionary<PlayerEquipmentRO, PlayerCharacterRO> equipmentCarriers = new Dictionary<PlayerEquipmentRO, PlayerCharacterRO>();


    /// <summary>
    /// Index from item unique id to item. AddItem never replaces an entry that is already present.
    /// </summary>
    private Dictionary<string, PlayerItemRO> items = new Dictionary<string, PlayerItemRO>();

    public PlayerCharacterRO GetPlayerCharacterByEquipment(PlayerEquipmentRO equipment)
    {
        PlayerCharacterRO playerChar = null;
        // Leaves null when the equipment has no carrier. The equipment must not be null, since
        // Dictionary throws on a null key.
        equipmentCarriers.TryGetValue(equipment, out playerChar);
        return playerChar;
    }

    public void AddItem(string iuid, PlayerItemRO item)
    {
        // A second add with the same id is ignored, so the first item stays indexed.
        if (GetItem(iuid) == null)
            items[iuid] = item;
    }

    public PlayerItemRO GetItem(string iuid)
    {
        PlayerItemRO item = null;
        // Null or empty ids return null without touching the dictionary, which would throw on a
        // null key.
        if (!string.IsNullOrEmpty(iuid))
            items.TryGetValue(iuid, out item);
        return item;
    }

    public void RemoveItem(string iuid)
    {
        // Removing an id that is not indexed does nothing.
        items.Remove(iuid);
    }

    public void RemoveEquipment(PlayerRO player, PlayerEquipmentRO equip)
    {
        player.equipments.Remove(equip);
        RemoveItem(equip.IUID);
    }

    public void RemoveCharacter(PlayerRO player, PlayerCharacterRO character)
    {
        player.characters.Remove(character);
        // The character's equipment is removed before the character's own id leaves the index.
        RemoveItemsOfCharacter(player, character);
        RemoveItem(character.IUID);
    }

    public void RemoveItemsOfCharacter(PlayerRO player, PlayerCharacterRO character)
    {
        // Collects the slotted equipment first, then removes each piece from the player's list and
        // the index. The slots themselves are not cleared here.
        List<PlayerEquipmentRO> equipments = new List<PlayerEquipmentRO>();
        foreach (CharacterSlotEquipmentRO c in character.equipmentSlots)
        {
            if (c.Equipment != null)
            {
                equipments.Add(c.Equipment);
            }
        }

        foreach (PlayerEquipmentRO e in equipments)
        {
            RemoveEquipment(player, e);
        }
    }

    private PlayerCharacterRO GetCharacter(PlayerRO player, string iuid)
    {
        if (player == null || player.characters == null)
        {
            return null;
        }

        // Returns the first character whose IUID matches, or null.
        return player.characters.Find(
            delegate(PlayerCharacterRO c)
            {
                return c.IUID == iuid;
            });
    }
    
    public List<PlayerCharacterRO> GetCharacters()
    {
        return PlayerService.Instance.player.characters;
    }

    /// <summary>
    /// The local player is searched before the others. When no player has the id, the final search
    /// result, null, is returned.
    /// </summary>
    public PlayerCharacterRO GetCharacterFromAnyPlayer(string iuid)
    {
        PlayerCharacterRO character = GetCharacter(PlayerService.Instance.player, iuid);
        if (character != null)
        {
            return character;
        }
        foreach (PlayerRO player in PlayerService.Instance.otherPlayers)
        {
            character = GetCharacter(player, iuid);
            if (character != null)
            {
                break;
            }
        }
        return character;
    }

    private PlayerEquipmentRO GetEquipment(PlayerRO player, string iuid)
    {
        if (player == null || player.equipments == null)
        {
            return null;
        }
        
        return player.equipments.Find(
            delegate(PlayerEquipmentRO e)
            {
                return e.IUID == iuid;
            });
    }

    public List<PlayerEquipmentRO> GetEquipment(EquipmentInfoVO.ItemType itemType)
    {
        // Returns a new list from FindAll containing only equipment of the given item type.
        return PlayerService.Instance.player.equipments.FindAll(item => item.equipmentInfo.item_type == itemType);
    }

    public List<PlayerEquipmentRO> GetEquipments()
    {
        return PlayerService.Instance.player.equipments;
    }

    public PlayerEquipmentRO GetEquipmentFromAnyPlayer(string iuid)
    {
        PlayerEquipmentRO equip = GetEquipment(PlayerService.Instance.player, iuid);
        if (equip != null)
        {
            return equip;
        }
        foreach (PlayerRO player in PlayerService.Instance.otherPlayers)
        {
            equip = GetEquipment(player, iuid);
            if (equip != null)
            {
                break;
            }
        }
        return equip;
    }

    /// <summary>
    /// A null sorting object falls back to sorting by level, descending.
    /// </summary>
    public List<PlayerCharacterRO> GetSortedCharacters(InventorySorting sortingObject, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        CharacterSortingOptions sortingType = CharacterSortingOptions.sort_level;
        SortingDirection sortingDirection = SortingDirection.Descending;
        if (sortingObject != null)
        {
            sortingType = sortingObject.GetSortingType<CharacterSortingOptions>();
            sortingDirection = sortingObject.Direction;
        }
        return GetSortedCharacters(sortingType, sortingDirection, selectionFilter, showSelectableBefore);
    }

    public List<PlayerCharacterRO> GetSortedCharacters(CharacterSortingOptions sorting, SortingDirection direction, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        Comparison<PlayerCharacterRO> _sortingFunc =
            delegate(PlayerCharacterRO character1, PlayerCharacterRO character2)
            {
                return InventorySorting.CompareBySortingType(sorting, direction, character1, character2, selectionFilter, showSelectableBefore);
            };

        // Sorts a copy so the player's own list keeps its order. List.Sort is not stable, so
        // characters that compare equal may swap places between calls.
        List<PlayerCharacterRO> sortedCharacters = new List<PlayerCharacterRO>(GetCharacters());
        sortedCharacters.Sort(_sortingFunc);

        return sortedCharacters;
    }

    /// <summary>
    /// Equipment sorting reuses CharacterSortingOptions and the same fallback as characters.
    /// </summary>
    public List<PlayerEquipmentRO> GetSortedEquipments(InventorySorting sortingObject, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        CharacterSortingOptions sortingType = CharacterSortingOptions.sort_level;
        SortingDirection sortingDirection = SortingDirection.Descending;
        if (sortingObject != null)
        {
            sortingType = sortingObject.GetSortingType<CharacterSortingOptions>();
            sortingDirection = sortingObject.Direction;
        }
        return GetSortedEquipments(sortingType, sortingDirection, selectionFilter, showSelectableBefore);
    }

    public List<PlayerEquipmentRO> GetSortedEquipments(CharacterSortingOptions sorting, SortingDirection direction, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        Comparison<PlayerEquipmentRO> _sortingFunc =
            delegate(PlayerEquipmentRO item1, PlayerEquipmentRO item2)
            {
                return InventorySorting.CompareBySortingType(sorting, direction, item1, item2, selectionFilter, showSelectableBefore);
            };

        // The copy keeps player.equipments unchanged, and ties may reorder for the same reason as
        // with characters.
        List<PlayerEquipmentRO> sortedEquipments = new List<PlayerEquipmentRO>(GetEquipments());
        sortedEquipments.Sort(_sortingFunc);

        return sortedEquipments;
    }
    
    public static Comparison<SelectableItemTO> GetSortItemSelectableFunction(InventorySorting sortingObject, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        CharacterSortingOptions sortingType = CharacterSortingOptions.sort_level;
        SortingDirection sortingDirection = SortingDirection.Descending;
        if (sortingObject != null)
        {
            sortingType = sortingObject.GetSortingType<CharacterSortingOptions>();
            sortingDirection = sortingObject.Direction;
        }
        return GetSortItemSelectableFunction(sortingType, sortingDirection, selectionFilter, showSelectableBefore);
    }

    /// <summary>
    /// Returns a comparison over the wrapped items for callers that sort SelectableItemTO lists
    /// themselves. The sorting settings are captured when the delegate is created.
    /// </summary>
    public static Comparison<SelectableItemTO> GetSortItemSelectableFunction(CharacterSortingOptions sorting, SortingDirection direction, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
    {
        return delegate(SelectableItemTO item1, SelectableItemTO item2)
        {
            return InventorySorting.CompareBySortingType(sorting, direction, item1.item, item2.item, selectionFilter, showSelectableBefore);
        };
    }

    /// <summary>
    /// Returns the same list instance the item info caches, so changes the caller makes also change
    /// that info's list.
    /// </summary>
    public List<MaterialRequireVO> GetRequiredMaterials(PlayerItemRO itemToEvolve)
    {
        return itemToEvolve.itemInfo.RequiredMaterial;
    }

    public bool IsCharacterInventoryExpandable()
    {
        int MaxExpandableCapacity = GameConfig.Instance.CharacterInventoryMaxCapacityUpgradeLimit;
        int CurrentCharacterCapacity = PlayerService.Instance.player.user.CharacterCapacity;
        // The inventory can grow while the capacity is below the limit. For example, 200 of 300 is
        // expandable and 300 of 300 is not.
        return CurrentCharacterCapacity < MaxExpandableCapacity;
    }

    public bool IsEquipmentInventoryExpandable()
    {
        int MaxExpandableCapacity = GameConfig.Instance.EquipmentInventoryMaxCapacityUpgradeLimit;
        int CurrentEquipmentCapacity = PlayerService.Instance.player.user.EquipmentCapacity;
        return CurrentEquipmentCapacity < MaxExpandableCapacity;
    }

    public bool IsCharacterInventoryFull()
    {
        int playerCharacterCapacity = PlayerService.Instance.player.user.CharacterCapacity;
        int playerCharacterInventorySize = GetCharacters().Count;
        // Each character counts as one, and the inventory is full once the count reaches capacity,
        // as with 50 of 50.
        return playerCharacterInventorySize >= playerCharacterCapacity;
    }

    public bool IsEquipmentInventoryFull()
    {
        int playerEquipmentCapacity = PlayerService.Instance.player.user.EquipmentCapacity;
        // Equipment counts by slots rather than items. For example, three items taking 1, 1 and 2
        // slots use 4 of the capacity.
        int playerEquipmentInventorySize = GetEquipments().AsEnumerable().Sum(i => i.SlotsAmount);
        return playerEquipmentInventorySize >= playerEquipmentCapacity;
    }
}
