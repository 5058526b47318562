/*
 * Runtime state of one character ability slot. Its CMS slot description comes from the
 * ability_slot list, found by position in the constructor or by id in SetSlotInfo. The ability and
 * its source item are resolved on demand from CMS data and the inventory.
 */
public class CharacterSlotAbilityRO : CharacterSlotRO
{
    // ----- properties from CMS -------
    public AbilitySlotInfoVO slotInfo;

    public AbilityVO abilityInfo;

    // ---------------------------------

    public string ability_source_iuid;

    public CharacterSlotAbilityRO()
    {

    }

    public CharacterSlotAbilityRO(string slot_position)
    {
        // An unknown position leaves slotInfo null.
        this.slotInfo = CMSinfoService.Instance.cmsInfo.ability_slot.Find(slot => slot.slot_position == slot_position);
    }

	// just for set 
    public string ability_id
    {
        set
        {
            // The id itself is not kept, only the matching CMS ability, which is null if no
            // ability has that id.
            this.abilityInfo = CMSinfoService.Instance.cmsInfo.abilities.Find(a => a.id == value);
        }
    }

    // just for get
    public PlayerAbilityClusterRO Ability
    {
        get
        {
            // Builds a new PlayerAbilityClusterRO on every read from the current source item and
            // ability.
            return new PlayerAbilityClusterRO(this.sourceItem, this.abilityInfo);
        }
    }

    // just for get not set
	public PlayerItemRO sourceItem
	{
		get
		{
            // A locked slot reports no source item, whatever ability_source_iuid holds.
            if (this.slot_state == SlotState.Blocked)
			{
				return null;
			}
			return InventoryService.Instance.GetItem(ability_source_iuid);
		}
	}

    protected override void SetSlotInfo(int slot_id)
    {
        this.slotInfo = CMSinfoService.Instance.cmsInfo.ability_slot.Find(slot => slot.id == slot_id);
    }
}
