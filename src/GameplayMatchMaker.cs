/*
 * Chooses attack targets on the two boards before a fight. Player units take the slot opposite
 * them on the wave's board, mirrored by row when mirrorMatching is on, and an empty target is
 * swapped for a random occupied slot in the unit's area or element reach. Opponents lock onto a
 * taunting caster's slot if they have one, otherwise onto a player unit picked at random in
 * proportion to targetWeight. Random draws go through RandomService with this class's name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameplayMatchMaker is responsible for pick of target execution.
/// </summary>
public class GameplayMatchMaker : MonoBehaviour {
    public TeamController teamController;
    public WavesController waveController;
    public AbilityController abilityController;

    /// <summary>
    /// When true, a player row y targets row Dimension.y - 1 - y on the opponent board; when false
    /// the same position is used.
    /// </summary>
    public bool mirrorMatching = true;
	
	private List<BaseCharacterUnit> affectedUnits = new List<BaseCharacterUnit>();

    /// <summary>
    /// Only an empty target is redefined; a null or occupied target is returned as it is.
    /// </summary>
    public UnitSlot RedefineLockedTargetSlot(PlayerCharacterUnit playerUnit, UnitSlot targetSlot) {
        UnitSlot newTargetSlot = null;

        if (targetSlot != null && targetSlot.isSlotEmpty()) {
            List<UnitSlot> affectedSlots = GetAffectedSlots(playerUnit, targetSlot, true);

            // With no occupied slot in reach the empty target is kept rather than replaced with
            // null.
            if (affectedSlots.IsNullOrEmpty()) {
                newTargetSlot = targetSlot;
            }
            else {
				int rand = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, affectedSlots.Count);
                newTargetSlot = affectedSlots[rand];
            }
        }
        else {
            newTargetSlot = targetSlot;
        }
        return newTargetSlot;
    }

    /// <summary>
    /// Each player unit gets a locked target and then has SetTargetWeight called, giving the
    /// weights that GetWeightedRandomSlot reads.
    /// </summary>
    public void DoPlayerMatchMaking() {
        TeamBoardController board = waveController.GetCurrentWave().board;
        foreach (PlayerCharacterUnit p in teamController.teamUnits) {
            UnitSlot targetSlot = GetTargetSlot(p.unitPosition);
            p.SetLockedTargetSlot(RedefineLockedTargetSlot(p, targetSlot));
			p.SetTargetWeight();
        }
    }

    public void DoOpponentMatchMaking() {
        BaseWave currentWave = waveController.GetCurrentWave();
        if (currentWave != null && currentWave.waveUnits != null) {
            int maxPosition = teamController.teamUnits.Count;
            foreach (BaseGameUnit baseUnit in currentWave.waveUnits) {
                OpponentUnit opponent = baseUnit as OpponentUnit;
                if (opponent != null) {
                    // A taunt ability forces the opponent onto its caster's main slot.
                    if (opponent.GetTauntAbility() != null) {
                        opponent.SetLockedTargetSlot(opponent.GetTauntAbility().Caster.GetMainSlot());
                    }
                    else {
                        opponent.SetLockedTargetSlot(GetWeightedRandomSlot(teamController.teamUnits));
                    }

                    //set default position if there is no target player
                    if (opponent.LockedTargetSlot == null) {
                        // When the weighted pick gives null, for example because the team list is
                        // empty, a random team unit's slot is used instead.
                        opponent.SetLockedTargetSlot(RandomPosition(maxPosition));
                    }
                }
            }
        }
    }

    /**
     *  each player unit has target weight
     *  return one player unit randomly but with weight rand value
     */
    private UnitSlot GetWeightedRandomSlot(List<PlayerCharacterUnit> playerUnits) {

        UnitSlot ret = null;
        float total = 0;
        foreach (PlayerCharacterUnit unit in playerUnits) {
            total += unit.targetWeight;
        }

		// Each unit owns a band of the range as wide as its weight; with weights 1 and 3 the total
		// is 4, and a draw of 2.5 fails 2.5 < 1, becomes 1.5, then passes 1.5 < 3, picking the
		// second unit.
		float randomPoint = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0f, total);

        foreach (PlayerCharacterUnit unit in playerUnits) {
            if (randomPoint < unit.targetWeight) {
                ret = unit.GetMainSlot();
                break;
            }
            else {
                randomPoint -= unit.targetWeight;
            }
        }
        return ret;
    }

    /// <summary>
    /// Collects player units with the same Element as the opponent and returns the board slot of
    /// one chosen at random, or null when none match.
    /// </summary>
    private UnitSlot MatchingElementPosition(OpponentUnit opponent, List<PlayerCharacterUnit> playerUnits) {
        UnitSlot target = null;
        List<PlayerCharacterUnit> matchedElementPlayerUnits = new List<PlayerCharacterUnit>();
        foreach (PlayerCharacterUnit playerUnit in playerUnits) {
            if (opponent.Element == playerUnit.Element) {
                matchedElementPlayerUnits.Add(playerUnit);
            }
        }

		int rand = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, matchedElementPlayerUnits.Count);
        if (matchedElementPlayerUnits.Count > 0) {
            target = teamController.Board.GetSlot(matchedElementPlayerUnits[rand].unitPosition);
        }
        return target;
    }

    /// <summary>
    /// Picks a team unit by index below maxPosition and returns its board slot.
    /// </summary>
    private UnitSlot RandomPosition(int maxPosition) {
        int randomTargetPosition = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, maxPosition);
        PlayerCharacterUnit targetUnit = teamController.teamUnits[randomTargetPosition];
        return teamController.Board.GetSlot(targetUnit.unitPosition);
    }

    public UnitSlot GetTargetSlot(IntVector2 playerUnitPosition) {
        UnitSlot targetSlot = null;
        if (mirrorMatching) {
            IntVector2 mirrored = playerUnitPosition;
            // Example: with Dimension.y = 3, row 0 maps to row 2 and row 1 stays row 1.
            mirrored.y = teamController.Board.Dimension.y - 1 - mirrored.y;
            targetSlot = waveController.GetCurrentWave().board.GetSlot(mirrored);
        }
        else {
            targetSlot = waveController.GetCurrentWave().board.GetSlot(playerUnitPosition);
        }

        return targetSlot;
    }

    /// <summary>
    /// Area attack abilities take precedence over element abilities; a unit with neither gets an
    /// empty list.
    /// </summary>
    public List<UnitSlot> GetAffectedSlots(BaseCharacterUnit unit, UnitSlot targetSlot, bool doNotReturnEmptySlots = false)
    {
        List<UnitSlot> affectedSlots = new List<UnitSlot>();
        TeamBoardController opponentBoard = GetOpponentBoard(unit);
        if (unit.HasAreaAttackAbility())
        {
            affectedSlots = opponentBoard.GetSlotsUsingAOEData(unit.GetAreaAttackAbility().AbilityInfo.GetAOEParts(), targetSlot.Position);
        }
        else if (unit.ElementAbility != null)
        {
            List<IntVector2> slotPositions = unit.ElementAbility.GetAffectedSlotPositions(opponentBoard, targetSlot.Position, unit, abilityController.gameplay);
            foreach (IntVector2 position in slotPositions)
            {
                UnitSlot slot = opponentBoard.GetSlot(position.x, position.y);
                // Null positions off the board and duplicates are skipped.
                if (slot != null && !affectedSlots.Contains(slot))
                {
                    affectedSlots.Add(slot);
                }
            }
        }

        if (doNotReturnEmptySlots)
        {
            // Iterating backwards keeps the remaining indices valid as empty slots are removed.
            for (int i = affectedSlots.Count - 1; i >= 0; i--)
            {
                if (affectedSlots[i].ContentUnit == null)
                {
                    affectedSlots.Remove(affectedSlots[i]);
                }
            }
        }

        return affectedSlots;
    }

    /// <summary>
    /// Players target the current wave's board and opponents the team board; any other unit type
    /// gets null.
    /// </summary>
    public TeamBoardController GetOpponentBoard(BaseCharacterUnit unit)
    {
        TeamBoardController retBoard = null;
        if (unit is PlayerCharacterUnit) {
            retBoard = waveController.GetCurrentWave().board;
        }
		else if (unit is OpponentUnit) {
            retBoard = teamController.Board;
        }

        return retBoard;
    }
}
