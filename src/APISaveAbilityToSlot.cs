/*
 * Builds a POST request named APIEquipAbility carrying the ability id, slot, character and ability
 * source as four parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class APISaveAbilityToSlot : APIRequestClass
{
    private string ability_id;
    private string ability_source_iuid;
    private string character_iuid;
    private string slot_id;

    public APISaveAbilityToSlot(string ability_id, string ability_source_iuid, string character_iuid, string slotId, ServiceCallbackAction OnServiceCallbacked)
        : base("APIEquipAbility", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
    {
        this.ability_id = ability_id;
        this.slot_id = slotId;
        this.character_iuid = character_iuid;
        this.ability_source_iuid = ability_source_iuid;
        // Must run after the fields are assigned, because GetBasicParameter reads them.
        this.basicParam = this.GetBasicParameter();
    }

    protected override APIParameter[] GetBasicParameter()
    {
        // The slotId argument is sent under the name slot_cms_id.
        return new List<APIParameter>() {
            new APIParameter("ability_id", this.ability_id),
            new APIParameter("slot_cms_id", this.slot_id),
            new APIParameter("character_iuid", this.character_iuid),
            new APIParameter("ability_source_iuid", this.ability_source_iuid)
        }.ToArray();
    }

    /// <summary>
    /// Returns a fixed JSON literal of one character with one filled ability slot; none of the
    /// constructor arguments appear in it.
    /// </summary>
    public override string DoLogic()
    {
        return @"
{
""characters"":[
      {
         ""iuid"":2,
         ""family"":""F2-20"",
        
         ""ability_slots"":[
            {
               ""slot_cms_id"":1,
               ""ability_source_iuid"":1,
               ""ability_id"":""ability2"",
               ""slot_state"":1
            }
		]
	}
   
]
}

";
    }
}
