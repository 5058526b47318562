/*
 * Models an owned piece of equipment whose info is looked up by id in the CMS data. Its first
 * ability is wrapped on first read, and the character carrying it is fetched from the inventory
 * service on each read.
 */
using UnityEngine;

public class PlayerEquipmentRO : PlayerItemRO {

	private PlayerAbilityClusterRO ability;

	public EquipmentInfoVO equipmentInfo{
		get{
			return (EquipmentInfoVO)itemInfo;
		}
	}

	public string equipment_cms_id{
		set{
			if (!string.IsNullOrEmpty (value)) {
				itemInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.equipments.Find (info => info.id == value);
				if (itemInfo == null) {
					ConsoleLog.LogWarning ("equipment " + value + " NOT found at CMS!");
				}
			}
		}
	}

	public PlayerAbilityClusterRO Ability
	{
		get{
			// Only the first ability is wrapped, and the result is cached. With no abilities this
			// stays null.
			if (ability == null && itemInfo.Abilities.Count > 0)  {
				ability = new PlayerAbilityClusterRO (itemInfo.Abilities [0], PlayerAbilityClusterRO.SourceType.Equipment, this, null);
			}
			return ability;
		}
	}
	public PlayerCharacterRO PlayerCharacter
	{
		get{
			return CSharpSingleton<InventoryService>.Instance.GetPlayerCharacterByEquipment (this);
		}
	}

	override public PlayerItemRO GetNextEvolution ()
	{
		if (!string.IsNullOrEmpty (itemInfo.next_evolution)) {
			var nextEvolution = base.GetNextEvolution () as PlayerEquipmentRO;
			// As with characters, the clone takes the next evolution's entry and then clears the
			// cached level-dependent values.
			nextEvolution.equipment_cms_id = nextEvolution.itemInfo.next_evolution;

			nextEvolution.ResetLevelDependedVariables ();
			return nextEvolution;
		}
		return null;
	}
}
