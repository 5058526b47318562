/*
 * Fills a team board with one wave of opponent units and keeps a list of every unit the wave has
 * placed. InitWave stores the factory, unit list, character table and element weights, and
 * SpawnUnit later reuses them, so InitWave must run first. It then places an optional boss and the
 * wave's units, either in list order or by random weights. Each placement goes through InitSlot,
 * which builds the unit and picks its element, and then AddUnitToSlots, which finds a board
 * position, re-places any units pushed out and starts the move animation. Elements marked random
 * are drawn from a shuffled bag sized by spawningUnitCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseWave : MonoBehaviour
{
	public TeamBoardController board;
	/// <summary>
	/// Units this wave has placed, each added once by AddUnitToSlots; nothing in this class removes
	/// entries.
	/// </summary>
	public List<BaseGameUnit> waveUnits = new List<BaseGameUnit>();
	/// <summary>
	/// Distance along z from its slot at which a normally spawned opponent is put after placement.
	/// </summary>
	public float spawnOffsetZ = 32;

    private UnitFactory unitFactory;
	private CastAbilityView castAbilityView;
	private List<UnitInfoVO> unitInfoList;
	/// <summary>
	/// Element weights parsed from the wave's string keys, skipping weights at or below
	/// Mathf.Epsilon; the second map also leaves out ElementalTypes.None.
	/// </summary>
	private Dictionary<ElementalTypes, double> elementWeight;
	private Dictionary<ElementalTypes, double> elementWeightWithoutNeutral;
	private Dictionary<string, double> waveElementWeight;
	/// <summary>
	/// Draw bags built from the weights and used up one entry per random pick; when a bag is null
	/// or empty, the next pick rebuilds it.
	/// </summary>
	private List<ElementalTypes> weightedRandomElementList;
	private List<ElementalTypes> weightedRandomElementListWithoutNeutral;
	private Dictionary<string, OpponentCharacter> opponentCharacterList;
	private StatsModifier statsModifier;
	private float shufflingDuration = 0.5f;
	/// <summary>
	/// While DoShuffle runs this holds shufflingDuration, so every migration started then uses it;
	/// outside a shuffle it is null.
	/// </summary>
	private float? forceMigrateDuration = null;
	/// <summary>
	/// Target size of an element draw bag. InitWave sets it from the spawn limit and the free
	/// slots; if it is still zero or less when a bag is built, it is replaced by the truncated sum
	/// of the weights.
	/// </summary>
	private int spawningUnitCount = 0;
    private int waveTurnCount = 0;
    public int WaveTurnCount => waveTurnCount;

    public List<OpponentUnit> GetOpponentUnits ()
    {
        List<OpponentUnit> opponentUnits = new List<OpponentUnit>();
        foreach( BaseGameUnit unit in waveUnits)
        {
            OpponentUnit opponentUnit = unit as OpponentUnit;
            if( opponentUnit != null)
            {
                opponentUnits.Add(opponentUnit);
            }
        }

        return opponentUnits;
    }

	public void SpawnUnit(string id, UnitSlot slot = null, OpponentUnit minionLeader = null, AbilityGameplayTO ability = null)
	{
		// Rebuilding both weight maps from the stored wave weights also clears the draw bags, so
		// each spawned unit draws from a fresh bag.
		SetElementWeight(waveElementWeight);
		SetElementWeightWithoutNeutral(waveElementWeight);

		// The character is looked up on every call but cached only the first time an id is seen.
		// The dictionary is the same object InitWave received, so the id is also valid for later
		// spawns in this wave.
		OpponentCharacter enemyCharacter = EnemyInfoVO.GetEnemyCharacter(id, statsModifier);
		if (!opponentCharacterList.ContainsKey(id))
		{
			opponentCharacterList.Add(id, enemyCharacter);
		}

		// With no slot the position stays null and AddUnitToSlots picks a random one.
		IntVector2? unitPosition = null;
		if (slot != null)
		{
			unitPosition = slot.Position;
		}

		var unitInfo = new UnitInfoVO
		{
			id = id,
			type = UnitTypeEnum.NormalOpponent
		};
		// A revive ability makes InitSlot put the unit straight into its slot and set its HP,
		// instead of having it migrate in.
		InitSlot(unitInfo, unitPosition, opponentCharacterList, false, minionLeader, ability);
	}

	public void SpawnGrave(UnitSlot slot, string graveID)
	{
		var unitInfo = new UnitInfoVO
		{
			type = UnitTypeEnum.Grave,
			id = graveID
		};

		InitSlot(unitInfo, slot.Position, new Dictionary<string, OpponentCharacter>(),false,null,null);
    }

	public void InitWave(List<UnitInfoVO> unitInfoList,
	Dictionary<string, double> elementWeight,
	Dictionary<string, OpponentCharacter> opponentCharacterList,
	SpawnType spawnType, UnitInfoVO bossUnit,
	int spawnLimit, StatsModifier statsModifier,
	UnitFactory unitFactory, CastAbilityView castAbilityView)
	{
        this.unitFactory = unitFactory;
		this.unitInfoList = unitInfoList;
		this.statsModifier = statsModifier;
		this.opponentCharacterList = opponentCharacterList;
		this.waveElementWeight = elementWeight;
		this.castAbilityView = castAbilityView;
		SetElementWeight(elementWeight);
		SetElementWeightWithoutNeutral(elementWeight);
		int newSpawnLimit = spawnLimit;
		if (spawnType == SpawnType.FIFO)
		{
			newSpawnLimit = Mathf.Min(newSpawnLimit, unitInfoList.Count);
		}

		// Example: FIFO, spawnLimit 5, three queued units and four empty slots give newSpawnLimit
		// 3 and spawningUnitCount 3; with a boss it becomes min(4, 4) = 4.
		spawningUnitCount = Mathf.Min(newSpawnLimit, board.GetEmptySlotCount());

        // The boss is placed before the normal units, with allowReplace true, and counts toward
        // the element bag size.
        if (bossUnit != null)
        {
            spawningUnitCount = Mathf.Min(newSpawnLimit + 1, board.GetEmptySlotCount());
            bossUnit.type = UnitTypeEnum.BossOpponent;
            InitSlot(bossUnit, bossUnit.getPosition(), opponentCharacterList, true);
        }

		if (newSpawnLimit > 0)
		{
			if (spawnType == SpawnType.FIFO)
			{
				for (var i = 0; i < newSpawnLimit; i++)
				{
					if (board.HasEmptySlot())
					{
						UnitInfoVO unitInfo = null;
						unitInfo = GetUnitFIFO(unitInfoList);
						bool spawned = InitSlot(unitInfo, unitInfo.getPosition(), opponentCharacterList);
						// The head entry is removed when it spawned or can never spawn, so the
						// next iteration moves on. A valid entry that found no position stays at
						// the head and is tried again.
						if (spawned || unitInfo == null || unitInfo.type == UnitTypeEnum.Grave
							|| string.IsNullOrEmpty(unitInfo.id) || !opponentCharacterList.ContainsKey(unitInfo.id))
						{
							unitInfoList.Remove(unitInfo);
						}
					}
				}
			}
			else
			{
				// Entries with both min and max non-zero get a fixed count, and the rest fill any
				// remaining room by weight; entries with an empty id are ignored.
				Dictionary<UnitInfoVO, int> fixedSpawnUnit = new Dictionary<UnitInfoVO, int>();
				var unitInfosMark = new List<UnitInfoVO>();
				var unitInfosNoMark = new List<UnitInfoVO>();
				int unitSpawned = 0;
				foreach (var unit in unitInfoList)
				{
					if (!string.IsNullOrEmpty(unit.id))
					{
						if (unit.min != 0 && unit.max != 0)
						{
							unitInfosMark.Add(unit);
						}
						else
						{
							unitInfosNoMark.Add(unit);
						}
					}
				}

				foreach (var unit in unitInfosMark)
				{
					// The count is drawn between min and max, with max + 1 passed as the upper
					// bound.
					int count = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), unit.min, unit.max + 1);
					fixedSpawnUnit.Add(unit, count);
				}
				foreach (var key in fixedSpawnUnit.Keys)
				{
					for (var i = 0; i < fixedSpawnUnit[key]; i++)
					{
						// Fixed units stop once the board is full or newSpawnLimit units are
						// placed, even if some fixed counts were not reached.
						if (board.HasEmptySlot() && unitSpawned < newSpawnLimit)
						{
							InitSlot(key, key.getPosition(), opponentCharacterList);
							unitSpawned++;
						}
					}
				}

				// unitSpawned counts only the fixed units, so weighted picks fill the remainder; a
				// failed placement is not retried.
				for (var i = 0; i < (newSpawnLimit - unitSpawned); i++)
				{
					if (board.HasEmptySlot())
					{
						UnitInfoVO unitInfo = null;
						unitInfo = GetUnitByWeight(unitInfosNoMark);
						if (unitInfo != null)
						{
							InitSlot(unitInfo, unitInfo.getPosition(), opponentCharacterList);
						}
					}
				}
			}
		}
	}

	private UnitInfoVO GetUnitFIFO(List<UnitInfoVO> unitInfoList)
	{
		return unitInfoList[0];
	}

	/// <summary>
	/// Walks the list subtracting weights until the remaining value fits inside a unit's weight.
	/// Example: with weights 2, 3, 5 and value 4, 4 &gt; 2 leaves 2, and 2 &lt;= 3 selects the
	/// second unit. The last unit is returned if rounding leaves value above every weight; an empty
	/// list gives null.
	/// </summary>
	private UnitInfoVO GetUnitByWeight(List<UnitInfoVO> unitInfoList)
	{
		float sumWeight = unitInfoList.Select(unit => unit.weight).Sum();
		float value = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0f, sumWeight);
		UnitInfoVO lastUnit = unitInfoList.LastOrDefault();

		UnitInfoVO returnUnit = null;
		foreach (var unit in unitInfoList)
		{
			if (value <= unit.weight || unit == lastUnit)
			{
				returnUnit = unit;
				break;
			}
			else
			{
				value -= unit.weight;
			}
		}

		return returnUnit;
	}

	/// <summary>
	/// Keys are parsed case-insensitively into ElementalTypes; Enum.Parse throws on a key that
	/// names no member.
	/// </summary>
	private void SetElementWeight(Dictionary<string, double> newElementWeight)
	{
		weightedRandomElementList = null;
		if (newElementWeight != null)
		{
			this.elementWeight = new Dictionary<ElementalTypes, double>();
			foreach (var element in newElementWeight)
			{
				if (element.Value <= Mathf.Epsilon)
				{
					continue;
				}
				var elementalTypes = (ElementalTypes)Enum.Parse(typeof(ElementalTypes), element.Key, true);
				this.elementWeight.Add(elementalTypes, element.Value);
			}
		}
	}
	private void SetElementWeightWithoutNeutral(Dictionary<string, double> newElementWeight)
	{
		weightedRandomElementListWithoutNeutral = null;
		if (newElementWeight != null)
		{
			this.elementWeightWithoutNeutral = new Dictionary<ElementalTypes, double>();
			foreach (var element in newElementWeight)
			{
				if (element.Value <= Mathf.Epsilon)
				{
					continue;
				}
				var elementalTypes = (ElementalTypes)Enum.Parse(typeof(ElementalTypes), element.Key, true);
				if (elementalTypes != ElementalTypes.None)
				{
					this.elementWeightWithoutNeutral.Add(elementalTypes, element.Value);
				}
			}
		}
	}

	/// <summary>
	/// Only RandomElement and RandomWithoutNeutral are replaced, and other element types are
	/// returned as they are. RandomWithoutNeutral with no usable weights keeps its own value.
	/// </summary>
	private ElementalTypes GetUnitElement(EnemyInfoVO enemyInfoVO)
	{
		ElementalTypes result = enemyInfoVO.element_type;
		if (result == ElementalTypes.RandomElement)
		{
			if (elementWeight != null && elementWeight.Count > 0)
			{
				result = GetWeightedRandomElement();
			}
			else
			{
				// Without wave weights the element comes straight from the random service's
				// integer result cast to the enum.
				result = (ElementalTypes)CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, 5);
			}
		}
		else if (result == ElementalTypes.RandomWithoutNeutral)
		{
			if (elementWeightWithoutNeutral != null && elementWeightWithoutNeutral.Count > 0)
			{
				result = GetWeightedRandomElementWithoutNeutral();
			}
		}
		else if (this.elementWeight != null && this.elementWeight.Count > 0)
		{
			GetWeightedRandomElement();
		}

		return result;
	}

	/// <summary>
	/// Builds a bag of spawningUnitCount entries in which each element fills a share that matches
	/// its weight, then draws and removes one entry at random. Elements therefore come out in those
	/// proportions until the bag empties and is rebuilt.
	/// </summary>
	private ElementalTypes GetWeightedRandomElement()
	{
		if (weightedRandomElementList == null || weightedRandomElementList.Count == 0)
		{
			float sumOfAllElements = 0;
			foreach (var pair in this.elementWeight)
			{
				sumOfAllElements += (float)pair.Value;
			}

			if (spawningUnitCount <= 0)
			{
				spawningUnitCount = (int)sumOfAllElements;
			}

			// ratio scales the weights so that their total equals spawningUnitCount.
			float ratio = (float)spawningUnitCount / sumOfAllElements;
			var tempWeightList = new List<KeyValuePair<ElementalTypes, double>>();
			foreach (var pair in this.elementWeight)
			{
				// Inserting each pair at a random index shuffles the order of the element
				// segments, so the element that ends exactly at spawningUnitCount varies.
				int randomInsertIndex = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, tempWeightList.Count + 1);
				tempWeightList.Insert(randomInsertIndex, pair);
			}
			var returnList = new Dictionary<ElementalTypes, float>();
			float start = 0;
			foreach (var pair in tempWeightList)
			{
				// Each element stores its cumulative end point; the last one ends at exactly
				// spawningUnitCount, which absorbs float rounding.
				float startValue = start;
				float weightValue = (float)pair.Value * ratio;
				if (pair.Key != tempWeightList.Last().Key)
				{
					startValue = start + weightValue;
				}
				else
				{
					startValue = spawningUnitCount;
				}
				start = startValue;
				returnList.Add(pair.Key, startValue);
			}

			weightedRandomElementList = new List<ElementalTypes>();
			int i = 0;
			KeyValuePair<ElementalTypes, float> weightPair = returnList.ElementAt(i);
			// Adds one entry per index and moves to the next element once the index passes the
			// current end. Example: count 4, shuffled order A weight 1 then B weight 3 gives ends
			// 1 and 4; indexes 0 and 1 give A (1 is not past 1), and indexes 2 and 3 give B.
			for (int limit = 0; limit < spawningUnitCount; limit++)
			{
				while (limit > weightPair.Value && i < returnList.Count - 1)
				{
					i++;
					weightPair = returnList.ElementAt(i);
				}
				weightedRandomElementList.Add(weightPair.Key);
			}
		}

		var value = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, weightedRandomElementList.Count);
		var returnValue = weightedRandomElementList[value];
		weightedRandomElementList.RemoveAt(value);
		return returnValue;
	}

	/// <summary>
	/// Same bag procedure as GetWeightedRandomElement, over the weights that leave out
	/// ElementalTypes.None. It keeps its own bag, so the two draws don't use up each other's
	/// entries.
	/// </summary>
	private ElementalTypes GetWeightedRandomElementWithoutNeutral()
	{
		if (weightedRandomElementListWithoutNeutral == null || weightedRandomElementListWithoutNeutral.Count == 0)
		{
			float sumOfAllElements = 0;
			foreach (var pair in this.elementWeightWithoutNeutral)
			{
				sumOfAllElements += (float)pair.Value;
			}

			if (spawningUnitCount <= 0)
			{
				spawningUnitCount = (int)sumOfAllElements;
			}

			float ratio = (float)spawningUnitCount / sumOfAllElements;
			var tempWeightList = new List<KeyValuePair<ElementalTypes, double>>();
			foreach (var pair in this.elementWeightWithoutNeutral)
			{
				int randomInsertIndex = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, tempWeightList.Count + 1);
				tempWeightList.Insert(randomInsertIndex, pair);
			}
			var returnList = new Dictionary<ElementalTypes, float>();
			float start = 0;
			foreach (var pair in tempWeightList)
			{
				if (pair.Key == ElementalTypes.None)
					continue;

				float startValue = start;
				float weightValue = (float)pair.Value * ratio;
				if (pair.Key != tempWeightList.Last().Key)
				{
					startValue = start + weightValue;
				}
				else
				{
					startValue = spawningUnitCount;
				}

				start = startValue;
				returnList.Add(pair.Key, startValue);
			}

			weightedRandomElementListWithoutNeutral = new List<ElementalTypes>();
			int i = 0;
			KeyValuePair<ElementalTypes, float> weightPair = returnList.ElementAt(i);
			for (int limit = 0; limit < spawningUnitCount; limit++)
			{
				while (limit > weightPair.Value && i < returnList.Count - 1)
				{
					i++;
					weightPair = returnList.ElementAt(i);
				}
				weightedRandomElementListWithoutNeutral.Add(weightPair.Key);
			}
		}

		var value = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, weightedRandomElementListWithoutNeutral.Count);
		var returnValue = weightedRandomElementListWithoutNeutral[value];
		weightedRandomElementListWithoutNeutral.RemoveAt(value);
		return returnValue;
	}



    /// <summary>
    /// Returns true only when a unit was created and AddUnitToSlots placed it. Opponent entries
    /// with an empty or unknown id are logged and produce no unit.
    /// </summary>
    private bool InitSlot(UnitInfoVO unitInfo, IntVector2? position, Dictionary<string, OpponentCharacter> opponentCharacterList, bool allowReplace = false, OpponentUnit minionLeader = null, AbilityGameplayTO ability = null)
	{
		bool succeed = false;

		BaseGameUnit unit = null;

		if (unitInfo.type == UnitTypeEnum.NormalOpponent || unitInfo.type == UnitTypeEnum.BossOpponent)
		{
			if (string.IsNullOrEmpty(unitInfo.id))
			{
				ConsoleLog.LogError("InitSlot:EmptyOpponentId");
			}
			else if (!opponentCharacterList.ContainsKey(unitInfo.id))
			{
				ConsoleLog.LogError("InitSlot:InvalidUnitId:" + unitInfo.id);
			}
		}

		if (unitInfo.type == UnitTypeEnum.NormalOpponent || unitInfo.type == UnitTypeEnum.BossOpponent)
		{
			if (!string.IsNullOrEmpty(unitInfo.id) && opponentCharacterList.ContainsKey(unitInfo.id))
			{
				var enemyCharacter = opponentCharacterList[unitInfo.id];
				var element = ElementalTypes.None;


				// An element set on the unit info wins; otherwise it comes from the enemy data,
				// which may draw from a bag.
				if (unitInfo.element != null || unitInfo.element.HasValue)
				{
					element = unitInfo.element.Value;
				}
				else
				{
					element = GetUnitElement(enemyCharacter.enemyInfoVO);
				}

				unit = unitFactory.CreateOpponentUnit(enemyCharacter, unitInfo, element, minionLeader);
			}
		}

		if (unit != null)
		{
			var opponentUnit = unit as OpponentUnit;
			if (opponentUnit != null)
			{
				// A revived unit appears directly in its slot, shows the ability feedback and goes
				// on the focus camera layer.
				if (ability != null && ability.IsRevive())
				{
					succeed = AddUnitToSlots(unit, position, allowReplace, true);
					opponentUnit.transform.position = unit.GetWorldSpaceSlotPosition();
					castAbilityView.abilityController.abilityFeedback.ShowFeedback(opponentUnit, ability);
					if (opponentUnit.RendererController != null)
						opponentUnit.RendererController.EnableFocusCameraLayer();

					// HP is the ability's value computed against MaxHP and clamped into 0..MaxHP;
					// the HP-set event is raised so listeners see the new value.
					opponentUnit.CurrentHP = Mathf.Clamp(StatModifierAbility.Calculate(ability, opponentUnit.MaxHP), 0, opponentUnit.MaxHP);
					opponentUnit.RaiseOnHPSet();
					castAbilityView.abilityController.ApplySideEffects(opponentUnit, ability);
				}
				else
				{
					succeed = AddUnitToSlots(unit, position, allowReplace, false);
					// Other opponents are moved spawnOffsetZ along z from their slot position
					// after placement.
					opponentUnit.transform.position = unit.GetWorldSpaceSlotPosition() + new Vector3(0, 0, spawnOffsetZ);

				}


			}
			else
			{
				// Units that aren't OpponentUnit are placed without replacement and teleported,
				// which is the AddUnitToSlots default.
				succeed = AddUnitToSlots(unit, position, false);
			}
		}

		return succeed;
	}

	/// <summary>
	/// Returns false only when no position was given and the board offers no random one. Otherwise
	/// it returns true, even if the unit ended with no slot and was hidden.
	/// </summary>
	public bool AddUnitToSlots(BaseGameUnit newUnit, IntVector2? position, bool allowReplace = true, bool teleportPosition = true)
	{
		if (position != null)
		{
			position = board.ClampToBoardSize(newUnit, position.Value);
			// check floater
			var tempSlot = board.GetSlot(position.Value);
			// A requested position held by a boss falls back to a random position, so the boss is
			// not displaced.
			if (tempSlot.ContentUnit != null && tempSlot.ContentUnit is BossUnit)
			{
				position = null;
			}
		}

		IntVector2 processedPosition;
		if (position != null)
		{
			processedPosition = board.ClampToBoardSize(newUnit, Convert.ToInt32(position.Value.x), Convert.ToInt32(position.Value.y));
		}
		else
		{
			var tempPosition = board.GetRandomPosition(newUnit, allowReplace);
			if (tempPosition == null)
			{
				return false;
			}
			processedPosition = board.ClampToBoardSize(newUnit, Convert.ToInt32(tempPosition.Value.x), Convert.ToInt32(tempPosition.Value.y));
		}


		// AddUnitAtPosition returns the units pushed out of the slots the new unit now occupies.
		var stolenUnits = board.AddUnitAtPosition(newUnit, processedPosition);
		if (newUnit.slots.Count > 0)
		{
			if (teleportPosition)
            {
                newUnit.TeleportToSlotPosition();
            }
			else
			{
				PlayUnitMigration(newUnit);
			}
			newUnit.gameObject.SetActive(true);

		}
		else
		{
			// A unit that gained no slot is hidden and its position is reset to zero.
			newUnit.gameObject.SetActive(false);
			newUnit.unitPosition = IntVector2.zero;
		}


		// Each living displaced unit is re-placed at a random position without replacement, and
		// the recursion handles anything it pushes out in turn. Opponents migrate and other units
		// teleport; dead opponents are left off the board.
		foreach (var unit in stolenUnits)
		{
			var opponent = unit as OpponentUnit;
			if (opponent != null && opponent.IsDead)
			{
				continue;
			}
			if (unit is OpponentUnit)
			{
				teleportPosition = false;
			}
			else
			{
				teleportPosition = true;
			}
			var added = AddUnitToSlots(unit, null, false, teleportPosition);
		}

		// The Contains check keeps re-placed units, such as those moved by a shuffle, from being
		// listed twice.
		if (!waveUnits.Contains(newUnit))
		{
			waveUnits.Add(newUnit);
		}

		return true;
	}

	/// <summary>
	/// Lifts every living, non-stunned, non-frozen opponent off the board and re-places it at a
	/// random position; stunned and frozen units stay where they are.
	/// </summary>
	public void DoShuffle()
	{
		forceMigrateDuration = shufflingDuration;

		var opponentUnits = waveUnits.Where(unit => unit is OpponentUnit).Select(unit => unit as OpponentUnit).ToList();

		var shuffleUnits = opponentUnits.Where(unit => !unit.IsDead)
										.Where(unit => !unit.IsStunned())
										.Where(unit => !unit.IsFrozen()).ToList();


		foreach (var unit in shuffleUnits)
		{
			board.RemoveUnit(unit);
		}


		// The first boss among them goes back first, with allowReplace true, before the normal
		// units take the remaining random positions.
		var bossUnit = shuffleUnits.Where(unit => unit is BossUnit).FirstOrDefault();

        if (bossUnit != null)
        {
            AddUnitToSlots(bossUnit, null, true, false);
        }

		if (bossUnit != null)
		{
			shuffleUnits.Remove(bossUnit);
		}


		foreach (var unit in shuffleUnits)
		{
			AddUnitToSlots(unit, null, false, false);
		}

		// Reset so later migrations use their own duration again.
		forceMigrateDuration = null;
	}

	/// <summary>
	/// Units of Age 1 or less use a spawn animation that has not played yet, preferring
	/// UnitSpawnFromGround over UnitFallFromAbove when both qualify. Otherwise the MigrationRunner
	/// is used, and with none at all the unit jumps to its slot.
	/// </summary>
	private void PlayUnitMigration(BaseGameUnit unit)
    {
        var spawnFromAbove = unit.Age <= 1;

        BaseMigrationAnimation migration = unit.GetComponent<MigrationRunner>();

        if (spawnFromAbove)
        {
            var fallFromAbove = unit.GetComponent<UnitFallFromAbove>();

            if (fallFromAbove != null && fallFromAbove.PlayCount == 0)
            {
                migration = fallFromAbove;
            }

            var spawnFromGround = unit.GetComponent<UnitSpawnFromGround>();

            if (spawnFromGround != null && spawnFromGround.PlayCount == 0)
            {
                migration = spawnFromGround;
            }
        }

        if (migration != null)
        {
			migration.MigrateToPosition(forceMigrateDuration);
        }
        else
        {
            unit.TeleportToSlotPosition();
        }
    }



	/// <summary>
	/// Logs the board as text, one line per x index: B for a boss, X for another opponent, H for
	/// any other unit and a blank for an empty slot.
	/// </summary>
	private void DebugWave()
	{
		string logValue = string.Empty;
		for (var x = 0; x < board.Dimension.x; x++)
		{
			for (var y = 0; y < board.Dimension.y; y++)
			{
				UnitSlot slot = board.GetSlot(y, x);
				logValue += "[";
				if (slot.ContentUnit != null)
				{
					if (slot.ContentUnit is BossUnit)
					{
						logValue += "B]";
					}
					else if (slot.ContentUnit is OpponentUnit)
					{
						logValue += "X]";
					}
					else
					{
						logValue += "H]";
					}
				}
				else
				{
					logValue += "  ]";
				}
			}

			logValue += "\n";
		}

		ConsoleLog.Log(logValue);
	}

    /// <summary>
    /// Counts turns for this wave; BerserkController acts only while the count is zero.
    /// </summary>
    public void IncreaseTurnCount()
    {
        waveTurnCount++;
    }
}
