/*
 * Places units whose positioning role is OffenseBuff at the position where their offense-buff
 * abilities would cover the most hero-board characters that have the Attack role.
 */
using System.Collections.Generic;
using UnityEngine;


public class OffensePositioningAI : BasePositioningAI
{

	AbilityController abilityContoller;

	public OffensePositioningAI (List<PlayerCharacterUnit> allTeamUnits,
	                             List<UnitSlot> enemySlots,
	                             TeamBoardController heroBoardController,
	                             AbilityController abilityContoller
	                            ) : base (allTeamUnits, enemySlots, heroBoardController)
	{
		this.abilityContoller = abilityContoller;
		skipEmptySlotWhileGetStatisticsData = false;

		
		// Character-board positioning means scoring happens on the team's own board at each
		// candidate position.
		positioningType = PositioningType.OnCharacterboard;
	}


	protected override List<PlayerCharacterUnit> GetActiveTeamUnits (List<PlayerCharacterUnit> allTeamUnits)
	{
		return allTeamUnits.FindAll (u => u.Resolver.PositioningRole == AbilityVO.AbilityRole.OffenseBuff);
	}


	public override List<AbilityGameplayTO> GetAffectedAbilities (PlayerCharacterUnit teamUnit)
	{
		return teamUnit.abilities.FindAll (a => a.AbilityInfo.IsOffenseBuff ());
	}

	protected override int GetStatisticValueAtAffectedSlot (BaseCharacterUnit heroUnit, bool isDirectHit, AbilityGameplayTO ability = null)
	{
		// Only Attack-role characters count; any other character in an affected slot adds 0, and
		// isDirectHit plays no part, so a buff covering two attackers and a healer scores 2.
		if (heroUnit.Resolver.PositioningRole == AbilityVO.AbilityRole.Attack) {
			return 1;
		}
		return 0;
	}

	protected override List<UnitSlot> GetAffectedSlots (PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null)
	{
		return abilityContoller.GetAffectedSlots (teamUnit, ability, targetSlot.Position);
	}

}
