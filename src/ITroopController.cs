/*
 * Reports a troop's dead-unit count and its per-turn ability usage limit.
 */
using UnityEngine;

public interface ITroopController
{
	int GetAmountOfDeadUnits();
	int GetMaxAbilitiesUsagePerTurn();
}
