/*
 * Scores placements for team units whose positioning role is Debuff. Each enemy-board slot a unit
 * could take is rated by how many units its debuff abilities would reach from there, and the base
 * search places the unit on the first highest-rated slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebuffingPositioningAI : BasePositioningAI
{

	AbilityController abilityContoller;

	public DebuffingPositioningAI (List<PlayerCharacterUnit> allTeamUnits,
	                                List<UnitSlot> enemySlots,
	                                TeamBoardController heroBoardController,
	                                AbilityController abilityContoller
	                               ) : base (allTeamUnits, enemySlots, heroBoardController)
	{
		this.abilityContoller = abilityContoller;
		skipEmptySlotWhileGetStatisticsData = false;

		// OnEnemyBoard makes the base class score each candidate enemy slot itself, not the
		// hero-board slot at the same position.
		positioningType = PositioningType.OnEnemyBoard;
	}


	protected override List<PlayerCharacterUnit> GetActiveTeamUnits (List<PlayerCharacterUnit> allTeamUnits)
	{
		return allTeamUnits.FindAll (u => u.Resolver.PositioningRole == AbilityVO.AbilityRole.Debuff);
	}


	public override List<AbilityGameplayTO> GetAffectedAbilities (PlayerCharacterUnit teamUnit)
	{
		// A unit with no debuff abilities gets an empty list and is left unplaced.
		return teamUnit.abilities.FindAll (a => a.AbilityInfo.IsDebuff ());
	
	}

	protected override int GetStatisticValueAtAffectedSlot (BaseCharacterUnit heroUnit, bool isDirectHit, AbilityGameplayTO ability = null)
	{
		// Each unit reached adds one, so a debuff reaching three occupied slots scores 3.
		return 1;
	}

	protected override List<UnitSlot> GetAffectedSlots (PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null)
	{
		return abilityContoller.GetAffectedSlots (teamUnit, ability, targetSlot.Position);
	}

}
