/*
 * Scores where attack-role heroes should stand, using the damage each would deal to the enemies it
 * reaches, and feeds that score into the base positioning statistics. The constructor makes the
 * base class skip empty slots and position on the enemy board. GetAffectedSlots records the hero
 * being scored before the matchmaker resolves its target and reach.
 * GetStatisticValueAtAffectedSlot then reads that recorded hero, so the two calls must run in that
 * order.
 */
using System.Collections.Generic;

public class AttackerPositioningAI : BasePositioningAI
{
    GameplayMatchMaker gameplayMatchMaker;
    // The hero being scored; GetAffectedSlots is called for it before its slots are scored.
    PlayerCharacterUnit scoredTeamUnit;

    public AttackerPositioningAI(List<PlayerCharacterUnit> allTeamUnits, List<UnitSlot> enemySlots, TeamBoardController heroBoardController, GameplayMatchMaker gameplayMatchMaker) : base(allTeamUnits, enemySlots, heroBoardController)
    {
        this.gameplayMatchMaker = gameplayMatchMaker;
        skipEmptySlotWhileGetStatisticsData = true;
        positioningType = PositioningType.OnEnemyBoard;
    }

    protected override List<PlayerCharacterUnit> GetActiveTeamUnits(List<PlayerCharacterUnit> teamUnits)
    {
        // Only units whose resolver reports the Attack positioning role go to this scorer.
        return teamUnits.FindAll(u => u.Resolver.PositioningRole == AbilityVO.AbilityRole.Attack);
    }

    public override List<AbilityGameplayTO> GetAffectedAbilities(PlayerCharacterUnit teamUnit)
    {
        return null;
    }

    protected override int GetStatisticValueAtAffectedSlot(BaseCharacterUnit charUnit, bool isDirectHit, AbilityGameplayTO ability)
    {
        AttackInfo info = new AttackInfo();
        int damage = scoredTeamUnit.GetAttackPower(charUnit, ref info, isDirectHit);
        // Damage is capped at the target's current HP so overkill adds nothing to the score: 120
        // damage on a unit with 50 HP counts as 50.
        if (damage > charUnit.CurrentHP)
        {
            damage = charUnit.CurrentHP;
        }
        return damage;
    }

    protected override List<UnitSlot> GetAffectedSlots(PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null)
    {
        scoredTeamUnit = teamUnit;
        // Affected slots are worked out from the slot that RedefineLockedTargetSlot returns, not
        // from the slot passed in.
        targetSlot = gameplayMatchMaker.RedefineLockedTargetSlot(teamUnit, targetSlot);
        return gameplayMatchMaker.GetAffectedSlots(teamUnit, targetSlot);
    }
}
