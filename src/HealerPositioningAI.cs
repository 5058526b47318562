/*
 * Places units whose positioning role is Heal where their healing abilities would restore the most
 * missing health across hero-board characters, summing over each ability and each affected unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealerPositioningAI : BasePositioningAI
{

	AbilityController abilityContoller;

	public HealerPositioningAI (List<PlayerCharacterUnit> allTeamUnits,
	                            List<UnitSlot> enemySlots,
	                            TeamBoardController heroBoardController,
	                            AbilityController abilityContoller
	                           ) : base (allTeamUnits, enemySlots, heroBoardController)
	{
		this.abilityContoller = abilityContoller;
		skipEmptySlotWhileGetStatisticsData = false;


		positioningType = PositioningType.OnCharacterboard;
	}

	protected override List<PlayerCharacterUnit> GetActiveTeamUnits (List<PlayerCharacterUnit> allTeamUnits)
	{
		return allTeamUnits.FindAll (u => u.Resolver.PositioningRole == AbilityVO.AbilityRole.Heal);
	}


	public override List<AbilityGameplayTO> GetAffectedAbilities (PlayerCharacterUnit teamUnit)
	{
		// Units without heal abilities get an empty list, which the base search treats as nothing
		// to place.
		return teamUnit.abilities.FindAll (a => a.AbilityInfo.IsHeal ());

	}

	protected override int GetStatisticValueAtAffectedSlot (BaseCharacterUnit heroUnit, bool isDirectHit, AbilityGameplayTO ability = null)
	{
		int healAmount = StatModifierAbility.Calculate (ability, heroUnit.CurrentHP);

		int lostHP = heroUnit.MaxHP - heroUnit.CurrentHP;
		// Healing beyond lost health counts for nothing: with MaxHP 100 and CurrentHP 70, lostHP
		// is 30, so a computed heal of 50 scores 30 and a unit at full health scores 0.
		return Mathf.Clamp (healAmount, 0, lostHP);
	}

	protected override List<UnitSlot> GetAffectedSlots (PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null)
	{
		return abilityContoller.GetAffectedSlots (teamUnit, ability, targetSlot.Position);
	}

}
