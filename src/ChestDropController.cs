/*
 * Decides which chest rewards an opponent unit drops. Init splits the reward list into a normal
 * pool and a boss pool and sets one drop chance used for every roll. Each GetChestDrops call rolls
 * against these pools, and chests handed out are taken out of them so later calls cannot hand them
 * out again. When a boss unit is dead, everything still in the pools is spread over the living
 * units of the current wave, and the boss's own chests are returned. Init must run before any drop
 * is requested.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ChestDropController : MonoBehaviour
{
	public WavesController waveController;
	public TeamController team;
	float dropChance;
	List<ChestReward> normalChests;
	List<ChestReward> bossChests;
	public void Init(List<ChestReward> chests, List<UnitInfoVO> unitVOs, UnitInfoVO bossUnitVO, SpawnType spawnType)
	{
		// The chance is split over the whole reward count: with 4 chests each roll succeeds with
		// probability 0.125, so about half a chest drops per call on average.
		dropChance = 0.5f / chests.Count;
        InitChestListByType(chests);
	}
	void InitChestListByType(List<ChestReward> chests)
	{
		// Each chest lands in exactly one pool, chosen by whether its type is the boss character
		// chest.
		normalChests = chests.Where(chest => chest.chestType != ChestTypeEnum.BossCharacterChest).ToList();
		bossChests = chests.Where(chest => chest.chestType == ChestTypeEnum.BossCharacterChest).ToList();
	}
	public List<ChestReward> GetChestDrops(OpponentUnit unit)
	{
		// Bot play returns null rather than an empty list, so callers must handle null.
		if (TestGameplay.IsBotPlay)
			return null;
		return GetChestDropRandomSpawn(unit);
	}
	List<ChestReward> GetChestDropRandomSpawn(OpponentUnit unit)
	{
		List<ChestReward> distributedChests = new List<ChestReward>();
		bool isBoss = unit is BossUnit;
		distributedChests.AddRange(GetSpillChests(normalChests));
		ValidateAndRemoveDistributedChest(distributedChests);
		// A living boss can also spill boss chests. A dead boss instead triggers handing out
		// everything left, and its held chests are returned. Non-boss units only roll the normal
		// pool.
		if (isBoss && !unit.IsDead)
		{
			var boss = GetSpillChests(bossChests);
			ValidateAndRemoveDistributedChest(boss);
			distributedChests.AddRange(boss);
		}
		else if (isBoss && unit.IsDead)
		{
			RandomDistributeRemainingChest(unit);
			// The empty list is stored on the unit, so AddRange never receives null.
			if (unit.chests == null)
			{
				unit.chests = new List<ChestReward>();
			}
			distributedChests.AddRange(unit.chests);
		}
		return distributedChests;
	}
	List<ChestReward> GetSpillChests(List<ChestReward> possibleChests)
	{
		List<ChestReward> chests = null;
		if (possibleChests != null && possibleChests.Count > 0)
		{
			List<ChestReward> tempchests = new List<ChestReward>();
			foreach (var chest in possibleChests)
			{
				// Each chest is rolled on its own, and Contains keeps a chest that appears twice
				// in the pool from being added twice.
				bool drop = UnityEngine.Random.Range(0f, 1f) < dropChance;
				if (drop && !tempchests.Contains(chest))
				{
					tempchests.Add(chest);
				}
			}
			if (tempchests.Count > 0)
			{
				chests = tempchests;
			}
		}
		// Never returns null: no pool or no successful roll gives an empty list.
		if (chests == null)
		{
			chests = new List<ChestReward>();
		}
		return chests;
	}
	/// <summary>
	/// Each chest found in a pool is removed from that pool. A chest found in neither pool, or
	/// already in team.chests, is removed from the passed list instead.
	/// </summary>
	void ValidateAndRemoveDistributedChest(List<ChestReward> distributedChests)
	{
		if (distributedChests == null)
		{
			return;
		}
		List<ChestReward> invalidChests = new List<ChestReward>();
		foreach (var distributedChest in distributedChests)
		{
			bool shouldRemove = false;
			if (normalChests.Contains(distributedChest))
			{
				normalChests.Remove(distributedChest);
				shouldRemove = true;
			}
			if (bossChests.Contains(distributedChest))
			{
				bossChests.Remove(distributedChest);
				shouldRemove = true;
			}
			if (team.chests != null && team.chests.Contains(distributedChest))
			{
				shouldRemove = false;
			}
			if (!shouldRemove)
			{
				invalidChests.Add(distributedChest);
			}
		}
		foreach (var invalidChest in invalidChests)
		{
			distributedChests.Remove(invalidChest);
		}
	}
	void RandomDistributeRemainingChest(OpponentUnit dyingUnit)
	{
		if (TestGameplay.IsBotPlay)
			return;
		BaseWave wave = waveController.GetCurrentWave();
		if (wave == null)
		{
			return;
		}
		// The dying unit is added back because the dead filter may already have excluded it.
		var activeUnitsInCurrentWave = wave.waveUnits.Where(unit => unit is OpponentUnit&&!(unit as OpponentUnit).IsDead).Select(unit => unit as OpponentUnit).ToList();
		if(!activeUnitsInCurrentWave.Contains(dyingUnit))
		{
			activeUnitsInCurrentWave.Add(dyingUnit);
		}
		RandomDistributeRemainingChest(activeUnitsInCurrentWave);
	}
	void RandomDistributeRemainingChest(List<OpponentUnit> units)
	{
		List<ChestReward> distributedChests = new List<ChestReward>();
		foreach (var chest in normalChests)
		{
			if (units.Count > 0)
			{
                OpponentUnit holder = null;
                // The int overload of Random.Range excludes its maximum, so the index runs from 0
                // to Count-1.
                holder = units[Random.Range(0, units.Count)];
				holder.AddChest(chest);
				distributedChests.Add(chest);
			}
			else
			{
				ConsoleLog.LogWarning("Unable to assign chest to opponent");
			}
		}
		// The first boss among the units takes every boss chest. Without a boss, a random unit
		// takes each one, and with no units the boss chests stay in their pool.
		var activeBossUnit = units.Where(unit => unit is BossUnit).Select(unit => unit as BossUnit).FirstOrDefault();
		foreach (var chest in bossChests)
		{
			if (activeBossUnit != null)
			{
				activeBossUnit.AddChest(chest);
				distributedChests.Add(chest);
			}
			else if (units.Count > 0)
			{
                OpponentUnit holder = null;
                holder = units[Random.Range(0, units.Count)];
				holder.AddChest(chest);
				distributedChests.Add(chest);
			}
		}
		// This clears the handed-out chests from both pools. The local list itself is then
		// discarded.
		ValidateAndRemoveDistributedChest(distributedChests);
	}
	public List<ChestReward> GetAllRemainingChests()
	{
		// A new list is returned, so callers cannot alter the pools through it.
		List<ChestReward> result = new List<ChestReward>();
		result.AddRange(normalChests);
		result.AddRange(bossChests);
		return result;
	}
}
