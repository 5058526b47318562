/*
 * Holds an equipment slot's CMS info and the item in it, kept as both an item IUID and a resolved
 * equipment object. Setting item_iuid resolves the object from the inventory at once, while the
 * Equipment getter resolves it lazily from any player's equipment. The Equipment setter keeps the
 * IUID in step with the object.
 */
using UnityEngine;

public class CharacterSlotEquipmentRO : CharacterSlotRO
{
    private string itemIuid;
    public EquipmentSlotInfoVO slotInfo;
    private PlayerEquipmentRO equipment;

    public string item_iuid
    {
        set
        {
            itemIuid = value;
            if (value != null)
            {
                equipment = InventoryService.Instance.GetItem(value) as PlayerEquipmentRO;
            }
        }
    }
    public PlayerEquipmentRO Equipment
    {
        get
        {
            if (equipment == null && !string.IsNullOrEmpty(itemIuid))
            {
                equipment = InventoryService.Instance.GetEquipmentFromAnyPlayer(itemIuid);
                if (equipment == null)
                {
                    // Clearing the IUID when nothing resolves stops later reads from repeating the
                    // lookup; they return null.
                    itemIuid = null;
                }
            }
            return equipment;
        }
        set
        {
            if (value == equipment)
            {
                return;
            }
            equipment = value;
            if (equipment == null)
            {
                itemIuid = null;
            }
            else
            {
                itemIuid = equipment.IUID;
            }
        }
    }

    protected override void SetSlotInfo(int slot_id)
    {
        slotInfo = CMSinfoService.Instance.cmsInfo.equipment_slot.Find(slot => slot.id == slot_id);
    }
}
