/*
 * Scores placements for units whose positioning role is DefenseBuff by counting how many
 * characters on the hero board their defense-buff abilities would cover from each candidate
 * position.
 */
using System.Collections.Generic;
using UnityEngine;


public class DefensePositioningAI : BasePositioningAI
{

	AbilityController abilityContoller;

	public DefensePositioningAI (List<PlayerCharacterUnit> allTeamUnits,
	                             List<UnitSlot> enemySlots,
	                             TeamBoardController heroBoardController,
	                             AbilityController abilityContoller
	                            ) : base (allTeamUnits, enemySlots, heroBoardController)
	{
		this.abilityContoller = abilityContoller;
		skipEmptySlotWhileGetStatisticsData = false;


		// OnCharacterboard makes the base class score the hero-board slot sharing each enemy
		// slot's position, so coverage is measured among the team's own characters.
		positioningType = PositioningType.OnCharacterboard;
	}

	protected override List<PlayerCharacterUnit> GetActiveTeamUnits (List<PlayerCharacterUnit> allTeamUnits)
	{
		return allTeamUnits.FindAll (u => u.Resolver.PositioningRole == AbilityVO.AbilityRole.DefenseBuff);
	}


	public override List<AbilityGameplayTO> GetAffectedAbilities (PlayerCharacterUnit teamUnit)
	{
		return teamUnit.abilities.FindAll (a => a.AbilityInfo.IsDefenseBuff ());
	}

	protected override int GetStatisticValueAtAffectedSlot (BaseCharacterUnit heroUnit, bool isDirectHit, AbilityGameplayTO ability = null)
	{
		// One point per occupied affected slot: an ability covering four slots, two of them
		// filled, adds 2 for that ability.
		return 1;
	}

	protected override List<UnitSlot> GetAffectedSlots (PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null)
	{
		return abilityContoller.GetAffectedSlots (teamUnit, ability, targetSlot.Position);
	}
		
}
