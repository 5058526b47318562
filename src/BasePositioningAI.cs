using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base for the role-specific placement strategies. Each picks, unit by unit, the free enemy slot
/// whose affected slots score highest, and removes that slot before the next unit so no two units
/// get the same slot.
/// </summary>
public abstract class BasePositioningAI {
	public struct UnitPosition {
		public PlayerCharacterUnit characterUnit;
		public IntVector2 position;
		public UnitPosition(PlayerCharacterUnit characterUnit, IntVector2 position) {
			this.characterUnit = characterUnit;
			this.position = position;
		}
	}
	protected enum PositioningType {
		OnEnemyBoard,
		OnCharacterboard,
	}
	/// <summary>
	/// When true, candidate slots that are null or hold no unit are dropped from scoring. Every
	/// concrete strategy shown sets it false.
	/// </summary>
	protected bool skipEmptySlotWhileGetStatisticsData;
	/// <summary>
	/// activeTeamUnits are the CharacterUnits that can be relocated. 
	/// (filtered by the role of the Character on GetActiveTeamUnits())
	/// </summary>
	List<PlayerCharacterUnit> activeTeamUnits;
	/// <summary>
	/// enemySlots are the BoardSlots that can be viable positions to
	/// switch the activeTeamUnits. 
	/// (at the start of the AI switches, it is equal to vacant places at the
	/// enemy board. it becomes changed at the end of each switches)
	/// </summary>
	List<UnitSlot> enemySlots;
	TeamBoardController heroBoardController;
	/// <summary>
	/// BasePositioningAI concreted classes will deal with AI subbings
	/// These concrete classes will deal with different AI types (like healerAI,
	/// DebuffingAI).
	/// The decoupled object structure here enables to mix these AI types in one
	/// session (This is useful when multiple characters are defined with different
	/// roles because every changes is looked by each AI type).
	/// 
	/// Running possible positions on the board by these AI types is "n" time depth
	/// search, but if armies are empty (in case of PvE Arena) then this search 
	/// becomes faster, because we don't have subbing owner.
	/// 
	/// While these AI classes have multiple responsibilties, the main job here is
	/// to determining positions as simple as possible.
	/// 
	/// In the future, if different performance levels that related the AI level
	/// are required to develop, it will provide smooth structure for implementations.
	/// </summary>
	/// <param name="allTeamUnits">All team units.</param>
	/// <param name="enemySlots">Enemy slots.</param>
	/// <param name="heroBoardController">Hero board controller.</param>
	public BasePositioningAI (List<PlayerCharacterUnit> allTeamUnits, List<UnitSlot> enemySlots, TeamBoardController heroBoardController)
	{
		this.enemySlots = enemySlots;
		this.heroBoardController = heroBoardController;
		this.activeTeamUnits = GetActiveTeamUnits(allTeamUnits);
	}

	/*--------------------------------------------------
	-- Methods to communicate with concrete AI classes
	---------------------------------------------------*/

	/// <summary>
	/// Gets the active team units filtered by the types of
	/// concrete classes.
	/// </summary>
	/// <returns>The active team units.</returns>
	/// <param name="allTeamUnits">All team units.</param>
	protected abstract List<PlayerCharacterUnit> GetActiveTeamUnits (List<PlayerCharacterUnit> allTeamUnits);

	/// <summary>
	/// This is important for an AI classes because target slots only has
	/// valid values if there is at least one ability that captures a 
	/// limited set of units.
	/// If abilities are empty (AI does not know about the removals or additions) then
	/// target slots does not give worthy information.
	/// 
	/// If it returns empty then this member will not be replaced!.
	/// </summary>
	/// <returns>The affected abilities.</returns>
	/// <param name="teamUnit">Team unit.</param>
	public abstract List<AbilityGameplayTO> GetAffectedAbilities (PlayerCharacterUnit teamUnit);

	/// <summary>
	/// Gets the statistic value at affected slot for concrete AI classes to finally
	/// calculate the next position statistic matrix.
	/// </summary>
	/// <returns>The statistic value at affected slot.</returns>
	/// <param name="heroUnit">Hero unit.</param>
	protected abstract int GetStatisticValueAtAffectedSlot (BaseCharacterUnit heroUnit, bool isDirectHit, AbilityGameplayTO ability = null);

	/// <summary>
	/// Gets the affected slots by teamUnit and targetSlot.
	/// Ability can be null.
	/// </summary>
	/// <returns>The affected slots.</returns>
	/// <param name="teamUnit">Team unit.</param>
	/// <param name="targetSlot">Source slot.</param>
	/// <param name="ability">Ability.</param>
	protected abstract List<UnitSlot> GetAffectedSlots (PlayerCharacterUnit teamUnit, UnitSlot targetSlot, AbilityGameplayTO ability = null);

	/*---------------------------------
	-- Final execution of search 
	---------------------------------*/

	/// <summary>
	/// Gets the new positions by stated bellow.
	/// For every activeTeamUnits and for every enemySlots,
	/// This will look for a slot's statistic (affectedSlots of statistic are depended on the concrete classes)
	/// and set the character unit based on the total max statistic value.
	/// 
	/// run the empty enemySlots on the last calculated position content based
	/// on the concrete class
	/// </summary>
	/// <returns>The new positions.</returns>
	protected PositioningType positioningType = PositioningType.OnCharacterboard;

	/// <summary>
	/// Decides which board is scored for a candidate. OnCharacterboard maps the enemy slot's
	/// position onto the hero board; OnEnemyBoard scores the enemy slot itself.
	/// </summary>
	private UnitSlot GetAffectSlot (UnitSlot enemySlot)
	{
	
		if (positioningType == PositioningType.OnCharacterboard) {
			var s = heroBoardController.GetSlot (enemySlot.Position);
			return s;
		}
		return enemySlot;
	}

	private bool SkipCurrentSLot (UnitSlot unitSlot)
	{
		if (!skipEmptySlotWhileGetStatisticsData) {
			return false;
		}

		return unitSlot == null || unitSlot.ContentUnit == null;
	
	}


	/// <summary>
	/// The hero board slot at the same position is checked. A stunned or frozen character there
	/// blocks the position; an empty slot or another unit type allows it.
	/// </summary>
	private bool CanCharacterBePlacesOnThisSlot (UnitSlot targetSlot)
	{
		var s = heroBoardController.GetSlot (targetSlot.Position);
		if (s.ContentUnit is PlayerCharacterUnit) {
			PlayerCharacterUnit c = s.ContentUnit as PlayerCharacterUnit;
			return !(c.IsStunned () || c.IsFrozen ());
		}
		return true;
	}

	/// <summary>
	/// The blocked-slot check uses the original enemy slot, while the skip check and the recorded
	/// statistics use the mapped slot. GetNewPositions reads the chosen slot's Position from that
	/// record.
	/// </summary>
	public virtual void CheckAffectionForEverySlots (PlayerCharacterUnit teamUnit, List<BaseSlotStatistics> statisticSlots, List<AutoCombatBot.UnitPosition> newCharactersPosition, List<AbilityGameplayTO> abilities)
	{
		foreach (UnitSlot unitSlot in enemySlots) {
		

			UnitSlot affectSlot = GetAffectSlot (unitSlot);

			if (!CanCharacterBePlacesOnThisSlot (unitSlot)) {
				continue;
			}
			if (SkipCurrentSLot (affectSlot)) {
				continue;
			}
			BaseSlotStatistics statisticElement;
			statisticElement = new BaseSlotStatistics ();
			statisticElement.slot = affectSlot;


			List<UnitSlot> targets = null;
			// With abilities, the scores of all of them add into one value per slot. A null list
			// scores once with no ability.
			if (abilities != null) {
				foreach (AbilityGameplayTO ability in abilities) {
					targets = GetAffectedSlots (teamUnit, affectSlot, ability);
					GetStatisticValueAtAffectedSlots (targets, teamUnit, ref statisticElement, ability);
				}
			
			} else {
				// We are looking for abilities. Probably pve heal situation
				targets = GetAffectedSlots (teamUnit, affectSlot, null);
				GetStatisticValueAtAffectedSlots (targets, teamUnit, ref statisticElement);
			}
		
			statisticSlots.Add (statisticElement);

		}
	}

	/// <summary>
	/// Empty slots add nothing. A slot holding the unit's locked target is passed as a direct hit,
	/// and the strategy may weight that differently.
	/// </summary>
	protected virtual void GetStatisticValueAtAffectedSlots (List<UnitSlot> affectedSlots, PlayerCharacterUnit teamUnit, ref BaseSlotStatistics statisticElement, AbilityGameplayTO ability = null)
	{
		foreach (UnitSlot slot in affectedSlots) {
			BaseCharacterUnit heroUnit = slot.ContentUnit as BaseCharacterUnit;
			if (heroUnit == null) {
				continue;
			}
			bool isDirectTarget;
			if (teamUnit.LockedTargetCharacterUnit == heroUnit) {
				isDirectTarget = true;
			} else {
				isDirectTarget = false;
			}
		
			statisticElement.statValue += GetStatisticValueAtAffectedSlot (heroUnit, isDirectTarget, ability);
		}
	}

	/// <summary>
	/// Units are handled in list order, so earlier units take the best slots first. An empty
	/// ability list skips the unit, while a null list still scores it with no ability. Only units
	/// that find a slot appear in the result.
	/// </summary>
	public virtual List<AutoCombatBot.UnitPosition> GetNewPositions ()
	{
		List<BaseSlotStatistics> statisticSlots = new List<BaseSlotStatistics> ();
		var newCharactersPosition = new List<AutoCombatBot.UnitPosition> ();

		foreach (PlayerCharacterUnit teamUnit in activeTeamUnits) {
			List<AbilityGameplayTO> affectedAbilities = GetAffectedAbilities (teamUnit);
			if (affectedAbilities != null && affectedAbilities.Count == 0) {
				continue;
			}
			statisticSlots.Clear ();
			CheckAffectionForEverySlots (teamUnit, statisticSlots, newCharactersPosition, affectedAbilities);
			if (statisticSlots.Count == 0) {
				continue;
			}
			//Gets the max statistic value from gathered data.
			int max = statisticSlots.Max (s => s.statValue);

			//Finds the first slot with the max statistic value.
			BaseSlotStatistics ss = statisticSlots.Find (s => s.statValue == max);
		
			IntVector2 targetPosition = ss.slot.Position;
			//Removes max positioned slot from possibly placable enemy slots collection
			enemySlots.RemoveAll (s => GetAffectSlot (s) == ss.slot);

			newCharactersPosition.Add (new AutoCombatBot.UnitPosition (teamUnit, targetPosition));
		

		}
		return newCharactersPosition;
	}
}
