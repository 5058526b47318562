/*
 * Marks a random set of non-boss opponents as berserk when a boss wave reaches team positioning
 * before its first turn has been counted. Init sets how many units to mark, Awake hooks the
 * game-state event and OnDestroy unhooks it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BerserkController : MonoBehaviour
{
	public GameplayManager gameplay;
    private int berserkUnitCount;
    private WavesController waveController;

	private void Awake()
	{
		waveController = GetComponent<WavesController>();

		gameplay.OnGameStateChanged += OnGameStateChanged;
	}

	private void OnDestroy()
	{
		gameplay.OnGameStateChanged -= OnGameStateChanged;
	}

    /// <summary>
    /// Number of units marked each time; zero or less marks none.
    /// </summary>
    public void Init(int berserkUnitCount)
    {
        this.berserkUnitCount = berserkUnitCount;
    }

	private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
	{
		if (newState == GameStateEnum.TeamPositioning)
		{
			UpdateBerserkUnits();

		}
	}


	private void UpdateBerserkUnits()
	{
        // Runs only in a wave with a boss, and only before that wave's turn count has been
        // increased.
        if (!waveController.IsBossInWave() || waveController.GetCurrentWave().WaveTurnCount > 0)
			return;

		// set old berserk to non-berserk first
		var possibleUnits = new List<OpponentUnit>();

		var currentWave = waveController.GetCurrentWave();
		if (currentWave != null && currentWave.waveUnits != null)
		{
			foreach (BaseGameUnit unit in currentWave.waveUnits)
			{
				OpponentUnit opponent = unit as OpponentUnit;
				if (opponent == null || opponent is BossUnit)
				{
				}
				else
				{
					opponent.SetBerserk(false);
					possibleUnits.Add(opponent);
				}
			}
		}

		// Every candidate was first reset to non-berserk. Each pick is then removed from the
		// candidates, so no unit is picked twice and the loop stops early when fewer candidates
		// than berserkUnitCount remain.
		for (var i = 0; i < berserkUnitCount; i++)
		{
			if (possibleUnits.Count <= 0)
			{
				break;
			}

			int value = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, possibleUnits.Count);
			var chosenUnit = possibleUnits[value];
			chosenUnit.SetBerserk(true);

			possibleUnits.Remove(chosenUnit);
		}
	}
}
