/*
 * Runs automatic combat: when the bot is enabled and the game enters team positioning, it
 * activates chosen skills, places the heroes, then presses attack. Start takes its references from
 * the positioning and matchmaker components and subscribes to game-state changes, so each later
 * positioning turn reruns the bot by itself. Placement asks five role scorers for positions in a
 * fixed order and moves those units, then scatters the remaining units at random. Short coroutine
 * delays let the positioning animation settle before skills are used and before the attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AutoCombatBot : MonoBehaviour
{
    public GameplayManager gameplayManager;
    public TeamMemberPositioning teamMemberPositioning;
    private AbilityController abilityContoller;
    private TeamBoardController heroBoardController;
    private WavesController wavesController;
    private TeamController teamController;

    public GameplayMatchMaker gameplayMatchMaker;
    public SkillSelectAI skillSelectAI;
    /// <summary>
    /// Set by RunBot and cleared by StopBot; OnGameStateChanged reruns the bot only while this is
    /// set.
    /// </summary>
    public bool isBotEnabled = false;

    /// <summary>
    /// Refilled by SetPlayerUnits on every run; in multiplayer it holds only the local player's
    /// units.
    /// </summary>
    private List<PlayerCharacterUnit> currentPlayerUnits;

    void Start()
    {
        teamController = teamMemberPositioning.teamController;
        wavesController = gameplayMatchMaker.waveController;
        heroBoardController = teamMemberPositioning.teamController.Board;
        // Because of this subscription, every later switch to TeamPositioning reruns the bot while
        // isBotEnabled is set.
        gameplayManager.OnGameStateChanged += new GameplayManager.GameStateChangedHandler(OnGameStateChanged);

        abilityContoller = gameplayManager.abilityContoller;

        skillSelectAI.troopController = teamController;
    }

    public void RunBot()
    {
        // Called outside team positioning, this only enables the bot, and the work waits for the
        // next state-change event.
        isBotEnabled = true;
        SetPlayerUnits();
        if (gameplayManager.GameState == GameStateEnum.TeamPositioning)
        {
            // After a 0.1 second delay, skills are activated first and characters are placed
            // afterwards.
            StartCoroutine(WaitPositioningAnimation(0.1f, () =>
            { 
                ActivateSkill();
                SetCharacterPositions();
            }));
        }
    }

    private void SetPlayerUnits()
    {
        currentPlayerUnits = teamController.teamUnits;
        // In multiplayer the team controller's list is replaced by the local player's own units,
        // so only those are positioned.
        if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
        {
            currentPlayerUnits = LobbyManager.Instance.GetLocalPlayer().GetUnits();
        }
    }

    public void StopBot()
    {
        isBotEnabled = false;
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        if (isBotEnabled && newState == GameStateEnum.TeamPositioning)
        {
            if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
            {
                // In multiplayer this turn is skipped unless the synchronized wait state is
                // SetCharactersPosition and the local player still has a living unit.
                if(Singleton<ClientWaitService>.Instance.GetSynchronizedState() != WaitState.SetCharactersPosition)
                {
                    return;
                }
                if(!LobbyManager.Instance.GetLocalPlayer().IsSomebodyALive())
                {
                    return;
                }
            }
            RunBot();
        }
    }

    private void Attack()
    {
        gameplayManager.uiController.OnAttackButton();
    }

    private void ActivateSkill()
    {
        // The AI decides over every current unit. Its skillUsingUnits list then names the units
        // whose ability buttons are activated here, and any entry that is not a player unit is
        // skipped.
        skillSelectAI.DecideOnAction(currentPlayerUnits.Cast<BaseCharacterUnit>().ToList());

        foreach (BaseCharacterUnit unit in skillSelectAI.skillUsingUnits)
        {
            PlayerCharacterUnit playerUnit = unit as PlayerCharacterUnit;
            if(playerUnit == null)
            {
                continue;
            }

            playerUnit.AbilityButton.Activate(false);
        }
    }

    private void SetCharacterPositions()
    {
        // Every scorer is built against the current wave's board slots.
        BaseWave wave = wavesController.GetCurrentWave();
        TeamBoardController enemyBoardController = wave.board;
        List<UnitSlot> enemySlots = enemyBoardController.GetSlots();

        List<UnitPosition> finalPosition = new List<UnitPosition>();

        AttackerPositioningAI attackerPositioningAI = new AttackerPositioningAI(currentPlayerUnits, enemySlots, heroBoardController, gameplayMatchMaker);
        DebuffingPositioningAI debuffingPositioningAI = new DebuffingPositioningAI(currentPlayerUnits, enemySlots, heroBoardController, abilityContoller);
        HealerPositioningAI healerPositioningAI = new HealerPositioningAI(currentPlayerUnits, enemySlots, heroBoardController, abilityContoller);
        OffensePositioningAI offencePositioningAI = new OffensePositioningAI(currentPlayerUnits, enemySlots, heroBoardController, abilityContoller);
        DefensePositioningAI defensePositioningAI = new DefensePositioningAI(currentPlayerUnits, enemySlots, heroBoardController, abilityContoller);

        // Positions are gathered in this fixed role order, and MoveCharacters later applies them
        // in the same order.
        finalPosition.AddRange(attackerPositioningAI.GetNewPositions());
        finalPosition.AddRange(offencePositioningAI.GetNewPositions());
        finalPosition.AddRange(defensePositioningAI.GetNewPositions());
        finalPosition.AddRange(debuffingPositioningAI.GetNewPositions());
        finalPosition.AddRange(healerPositioningAI.GetNewPositions());

        MoveCharacters(finalPosition);
        // Units that no scorer positioned are placed inside this call.
        finalPosition = SetPositionsForRemainedCharacter(finalPosition);
        MoveCharacters(finalPosition);

        // The attack fires two seconds after placement, giving the moving characters time to
        // arrive.
        StartCoroutine(WaitPositioningAnimation(2f, Attack));
    }

    private void MoveCharacters(List<UnitPosition> units)
    {
        // Units pushed out by AddUnitAtPosition are only re-seated at random after every requested
        // placement is done.
        List<BaseGameUnit> backList = new List<BaseGameUnit>();

        foreach (UnitPosition unit in units)
        {
            backList.AddRange(heroBoardController.AddUnitAtPosition(unit.characterUnit, unit.position));
            teamMemberPositioning.MoveToPosition(unit.characterUnit);
        }

        foreach (BaseGameUnit unit in backList)
        {
            heroBoardController.AddUnitAtRandom(unit);
            teamMemberPositioning.MoveToPosition(unit);
        }
    }

    private List<UnitPosition> SetPositionsForRemainedCharacter(List<UnitPosition> finalPosition)
    {
        List<UnitPosition> resultList = new List<UnitPosition>();

        // Starts from a copy of all current units and removes each unit that already has a
        // position; Remove drops one matching entry per position.
        List<PlayerCharacterUnit> remainedCharacter = new List<PlayerCharacterUnit>(currentPlayerUnits);
        foreach (UnitPosition unit in finalPosition)
        {
            remainedCharacter.Remove(unit.characterUnit);
        }

        foreach (PlayerCharacterUnit currentUnit in remainedCharacter)
        {
            // Stunned or frozen units stay where they are.
            if(currentUnit.IsStunned() || currentUnit.IsFrozen())
            {
                continue;
            }

            // GetRandomPosition may return null, and then the unit is not moved.
            IntVector2? attackerPosition = heroBoardController.GetRandomPosition(currentUnit, false);
            if (attackerPosition != null)
            {
                heroBoardController.AddUnitAtPosition(currentUnit, (IntVector2)attackerPosition);
                teamMemberPositioning.MoveToPosition(currentUnit);
            }
        }

        return resultList;
    }

    private struct TotalAffectedHeroesOnSlots
    {
        public UnitSlot slot;
        public int affectedHeroes;
    }

    private struct TotalDamageOnSlots
    {
        public UnitSlot slot;
        public int damage;
    }

    private struct TotalHPOnSlots
    {
        public UnitSlot slot;
        public int hp;
    }

    /// <summary>
    /// Waits the given seconds, then runs the callback if one was given; the bot uses it to delay
    /// skills, placement and the attack.
    /// </summary>
    private IEnumerator WaitPositioningAnimation(float seconds, System.Action callback = null)
    {
        yield return new WaitForSeconds(seconds);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Pairs a hero with the board cell it should be placed on.
    /// </summary>
    public struct UnitPosition
    {
        public PlayerCharacterUnit characterUnit;
        public IntVector2 position;

        public UnitPosition(PlayerCharacterUnit characterUnit, IntVector2 position)
        {
            this.characterUnit = characterUnit;
            this.position = position;
        }
    }
}
