/*
 * Plays a level automatically when TestGameplay.IsBotPlay is set, as part of a playtest run.
 * Whenever play is running or a new wave arrives, it moves the team straight to its stop point and
 * switches to team positioning. On positioning, it places units on the board by a greedy score and
 * issues the attack command. When the game ends, it collects the playtest result and reloads the
 * gameplay scene. Placement first reserves one slot for the best healing opportunity, then assigns
 * the remaining units by expected damage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlaytestBot : MonoBehaviour
{
    public GameplayManager gameplay;
    public WavesController waveController;
    public TeamController team;
    public TeamMover mover;
    public TestGameplay testGameplay;

    public float lowHPPercentage = 0.5f;

    // Use this for initialization
    void Start()
    {
        gameplay.OnGameStateChanged += OnGameStateChanged;
        waveController.OnWaveChanged += OnWaveChanged;
        // Disabling the component stops Update outside bot play, but the event handlers above stay
        // subscribed, so each of them checks the flag again.
        enabled = TestGameplay.IsBotPlay;
    }

    void OnWaveChanged(WavesController sender, BaseWave newWave, int currentWave, int originalTotalWave)
    {
        if (!TestGameplay.IsBotPlay)
        {
            return;
        }
        TeleportTeam();
    }

    void OnDestroy()
    {
        gameplay.OnGameStateChanged -= OnGameStateChanged;
        waveController.OnWaveChanged -= OnWaveChanged;
    }

    void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        if (!TestGameplay.IsBotPlay)
        {
            return;
        }

        switch (newState)
        {
            case GameStateEnum.Running:
                TeleportTeam();
                break;
            case GameStateEnum.TeamPositioning:
                MovePlayerUnit();
                break;
            case GameStateEnum.GameEnded:
                PlaytestEnded();
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (TestGameplay.IsBotPlay && gameplay.GameState == GameStateEnum.Running)
        {
            TeleportTeam();
        }
    }
    void TeleportTeam()
    {
        Vector3 pos = team.transform.position;
        // Skips the walk by placing the team at the z where TeamMover would stop.
        pos.z = mover.GetStopZ();
        team.transform.position = pos;
        gameplay.SetGameState(GameStateEnum.TeamPositioning);
    }

    void PlaytestEnded()
    {
        testGameplay.CollectPlaytestResult();
        SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGamePlay, false);
    }

    void MovePlayerUnit()
    {
        List<IntVector2> possiblePosition = GetPossiblePosition();
        List<UnitPosScore> unitPosScoreList = new List<UnitPosScore>();
        List<PlayerCharacterUnit> availableUnit = team.teamUnits.ToList<PlayerCharacterUnit>();
        BaseWave currentWave = waveController.GetCurrentWave();
        List<IntVector2> occupiedPosition = new List<IntVector2>();
        int HPGap = team.MaxHP - team.TeamHP;
        // Example: MaxHP 1000 and TeamHP 400 give an HPGap of 600 and a ratio of 0.4, below the
        // default 0.5, so any heal qualifies. At TeamHP 900, only heals of 100 or less would.
        bool HPIsLow = (float)team.TeamHP / (float)team.MaxHP < lowHPPercentage;
        //Heal first
        UnitPosScore? healUnit = null;
        foreach (PlayerCharacterUnit unit in availableUnit)
        {
            foreach (IntVector2 pos in possiblePosition)
            {
                UnitPosScore? posScore = GetUnitHPRegenScore(unit, pos, currentWave.board);
                if (posScore != null)
                {
                    if (posScore.Value.score <= HPGap || HPIsLow)
                    {
                        // Keeps the largest qualifying heal; on equal scores, the earlier unit and
                        // position stay chosen.
                        if (healUnit != null && healUnit.Value.score >= posScore.Value.score)
                        {
                            continue;
                        }
                        healUnit = posScore;
                    }
                }
            }
        }
        if (healUnit != null)
        {
            // The healing unit and its slot are taken out before the general pass so that neither
            // is assigned twice.
            availableUnit.Remove(healUnit.Value.unit);
            occupiedPosition.Add(healUnit.Value.pos);
            team.Board.AddUnitAtPosition(healUnit.Value.unit, healUnit.Value.pos, false);
        }

        //General
        foreach (PlayerCharacterUnit unit in availableUnit)
        {
            foreach (IntVector2 pos in possiblePosition)
            {
                UnitPosScore? posScore = GetUnitPosScore(unit, pos, currentWave.board);
                if (posScore != null)
                {
                    unitPosScoreList.Add(posScore.Value);
                }
            }
        }
        // OrderByDescending is stable, so equal scores keep the unit-then-position order they were
        // added in. The loop below takes each pairing in turn whenever both its unit and its slot
        // are still free, which is a greedy match rather than an optimal one.
        unitPosScoreList = unitPosScoreList.OrderByDescending(posScore => posScore.score).ToList<UnitPosScore>();
        List<PlayerCharacterUnit> assignedUnit = new List<PlayerCharacterUnit>();
        foreach (UnitPosScore posScore in unitPosScoreList)
        {
            if (!assignedUnit.Contains(posScore.unit) && !occupiedPosition.Contains(posScore.pos))
            {
                assignedUnit.Add(posScore.unit);
                occupiedPosition.Add(posScore.pos);
                team.Board.AddUnitAtPosition(posScore.unit, posScore.pos, false);
            }
        }
        gameplay.OnAttackCommand(null);
    }

    List<IntVector2> GetPossiblePosition()
    {
        // Candidate slots are limited to positions held by units of the current wave.
        List<IntVector2> positions = new List<IntVector2>();
        BaseWave wave = waveController.GetCurrentWave();
        foreach (BaseGameUnit unit in wave.waveUnits)
        {
            positions.Add(unit.unitPosition);
        }
        return positions;
    }

    UnitPosScore? GetUnitHPRegenScore(PlayerCharacterUnit unit, IntVector2 pos, TeamBoardController opponentBoard)
    {
        UnitSlot slot = team.Board.GetSlot(pos);
        UnitSlot oppSlot = opponentBoard.GetSlot(pos);
        // Scores only slots the unit may occupy whose matching opponent slot holds a
        // HealthRegenUnit. The score is the heal amount that opponent would give this unit.
        if (!slot.CanContain(unit) || oppSlot.ContentUnit == null)
        {
            return null;
        }
        HealthRegenUnit opp = oppSlot.ContentUnit as HealthRegenUnit;
        if (opp == null)
        {
            return null;
        }
        return new UnitPosScore()
        {
            unit = unit,
            pos = pos, 
            score = opp.GetHealAmount(unit)
        };
    }

    UnitPosScore? GetUnitPosScore(PlayerCharacterUnit unit, IntVector2 pos, TeamBoardController opponentBoard)
    {
        UnitSlot slot = team.Board.GetSlot(pos);
        if (!slot.CanContain(unit))
        {
            return null;
        }
        bool matchingElement = unit.ElementAbility.IsElementMatched(opponentBoard, pos, unit);
        List<IntVector2> affectedSlotPositions = unit.ElementAbility.GetAffectedSlotPositions(opponentBoard, pos, unit, gameplay);

        int score = 0;
        // The score is the summed TestAttack result over every opponent unit in the ability's
        // affected slots. Empty slots, non-opponent units and positions with no slot add nothing.
        foreach (IntVector2 aPos in affectedSlotPositions)
        {
            UnitSlot oppSlot = opponentBoard.GetSlot(aPos);
            if (oppSlot != null && oppSlot.ContentUnit != null)
            {
                OpponentUnit opp = oppSlot.ContentUnit as OpponentUnit;
                if (opp != null)
                {
                    score += unit.TestAttack(opp, matchingElement, false, true);
                }
            }
        }

        return new UnitPosScore()
        {
            unit = unit,
            pos = pos, 
            score = score
        };
    }
}
