/*
 * Builds a POST request named APIUnequipItem that carries the same six parameters, under the same
 * names, as the APIEquipItem request.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIUnequipItemFromSlot : APIRequestClass
{
    private string itemIUID;
    private string slotId;
    private string characterIUID;
    private string abiltiyid;
    private string abilitySlotId;
    private string abilitySourceId;

    public APIUnequipItemFromSlot(string itemIUID, string characterIUID, string slotId,
                            string abiltiyid, string abilitySlotId, string abilitySourceId,
                            ServiceCallbackAction OnServiceCallbacked)
        : base("APIUnequipItem", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
    {
        this.itemIUID = itemIUID;
        this.slotId = slotId;
        this.characterIUID = characterIUID;
        this.abiltiyid = abiltiyid;
        this.abilitySlotId = abilitySlotId;
        this.abilitySourceId = abilitySourceId;

        // Must run after all six fields are assigned, because GetBasicParameter reads them.
        this.basicParam = this.GetBasicParameter();
    }

    protected override APIParameter[] GetBasicParameter()
    {
        // abilitySlotId goes out as ability_slot_cms_id, abiltiyid as ability_id and
        // abilitySourceId as ability_source_iuid.
        return new List<APIParameter>() {
            new APIParameter("item_iuid", this.itemIUID),
            new APIParameter("slot_cms_id", this.slotId),
            new APIParameter("character_iuid", this.characterIUID),
            new APIParameter("ability_slot_cms_id", this.abilitySlotId),
            new APIParameter("ability_id", this.abiltiyid),
            new APIParameter("ability_source_iuid", this.abilitySourceId)
        }.ToArray();
    }

    /// <summary>
    /// Returns a fixed JSON literal of one character with one equipment slot; none of the
    /// constructor arguments appear in it.
    /// </summary>
    public override string DoLogic()
    {
        return @"
{      
   ""characters"":[
      {
         ""iuid"":""2"",
         ""family"":""F1-22"",
         ""equipment_slots"":[
            {
               ""slot_cms_id"":0,
               ""item_iuid"":""4"",
               ""slot_state"":1
            }
         ]
      }
   ]
}

";
    }
}
