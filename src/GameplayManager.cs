/*
 * Runs the battle as a state machine over GameStateEnum, with every change going through
 * SetGameState, which raises OnGameStateChanged. A run moves from Running through PrePositioning
 * and TeamPositioning, waits for the attack command, passes ApplyPassiveAbilities, then Fighting
 * until the resolver reports a result. After each fight it either ends the game on a dead team,
 * moves to the next wave, or returns to positioning; defeating the last wave sets the win flag and
 * ends the game after a delay. Bot play skips the timed waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class GameplayManager : MonoBehaviour {
    public TeamController teamController;
    public FightDetector timeStopDetector;
    public TimeStopController timeStopController;
    public GameplayUIController uiController;
    public WavesController waveController;
    public RemainingChestCollector chestCollector;
    public GameplayTutorialController tutorialController;
    public AbilityController abilityContoller;

    public delegate void GameStateChangedHandler(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState);

    public event GameStateChangedHandler OnGameStateChanged;

    public delegate void OnPlayerDefeatedHandler(GameplayManager sender);
    public event OnPlayerDefeatedHandler OnPlayerDefeated;

    public delegate void OnPlayerWinHandler(GameplayManager sender);
    public event OnPlayerWinHandler OnPlayerWin;

    public delegate void OnRevivedHandler(GameplayManager sender);
    public event OnRevivedHandler OnRevived;

    /// <summary>
    /// Seconds to wait before GameEnded after the last wave, and before TeamPositioning after a
    /// time stop or a fight.
    /// </summary>
    public float preEndDuration = 2f;
    public float prePositioningDuration = 0.5f;
    private int turnCount;

    private bool isPlayerWin;
    public int TurnCount { get { return turnCount; } }
    public bool IsPlayerWin { get { return isPlayerWin; } }

    [SerializeField]
    private GameStateEnum gameState;
    public GameStateEnum GameState { get { return gameState; } }

    /// <summary>
    /// Setting the current state again raises nothing, so listeners only see real transitions, with
    /// the new and old state.
    /// </summary>
    public void SetGameState(GameStateEnum newState) {
        if (newState != gameState) {
            GameStateEnum oldState = gameState;
            gameState = newState;
            if (OnGameStateChanged != null) {
                OnGameStateChanged(this, newState, oldState);
            }
        }
    }

    /// <summary>
    /// Units may only be dragged while the team is being positioned.
    /// </summary>
    public bool IsDragAllow { get { return (gameState == GameStateEnum.TeamPositioning); } }
	
	private Coroutine preEndDelayRoutine;
	/// <summary>
	/// While true, the end-of-game routine keeps waiting each frame after its delay and does not
	/// enter GameEnded.
	/// </summary>
	public bool gameEndBlocking;

	public FightResolver resolver; 

    private void Awake() {
		turnCount = 1;

		resolver = GetComponent<FightResolver>();

		timeStopDetector.OnTimeStopDetected += OnTimeStopDetected;
		// The attack button drives the fight only when there is no lobby or multiplayer is off.
		if ((LobbyManager.Instance == null) || (!LobbyManager.Instance.IsMultiplayerEnable()))
		{
			uiController.OnAttackButtonPressed += OnAttackCommand;
		}
		resolver.OnFightResolved += OnFightResolved;
		waveController.OnLastWaveDefeated += OnLastWaveDefeated;

		abilityContoller.OnPassiveAbilitiesApplied += OnPassiveAbilitiesApplied;
	}

	private void OnDestroy() {
		timeStopDetector.OnTimeStopDetected -= OnTimeStopDetected;
		// Removing a handler that was never added is a no-op for C# events, so this is fine when
		// multiplayer skipped the subscription.
		uiController.OnAttackButtonPressed -= OnAttackCommand;
		resolver.OnFightResolved -= OnFightResolved;
		waveController.OnLastWaveDefeated -= OnLastWaveDefeated;

		abilityContoller.OnPassiveAbilitiesApplied -= OnPassiveAbilitiesApplied;
	}
		
	public void InitGame() {		
        StartRun();
	}
		
    private void StartRun() {
        SetGameState(GameStateEnum.Running);
    }

    /// <summary>
    /// Time stops count only while Running, so detections in other states do nothing.
    /// </summary>
    private void OnTimeStopDetected(FightDetector sender) {
        if (GameState == GameStateEnum.Running) {
			SetGameState(GameStateEnum.PrePositioning);

			// Boss waves get one extra second before positioning, e.g. 0.5 becomes 1.5 seconds.
			if (waveController.IsBossWave())
			{
				StartCoroutine(ChangeToTeamPositioningWithDelay(prePositioningDuration + 1f));
			}
			else
			{
				StartCoroutine(ChangeToTeamPositioningWithDelay(prePositioningDuration));	
			}
        }
    }

    private IEnumerator ChangeToTeamPositioningWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        SetGameState(GameStateEnum.TeamPositioning);
    }

	#region Event
	/// <summary>
	/// The attack command is ignored unless the team is being positioned; Fighting is entered only
	/// when the ability controller raises OnPassiveAbilitiesApplied.
	/// </summary>
	public void OnAttackCommand(GameplayUIController sender) {
        if (GameState == GameStateEnum.TeamPositioning) {
			SetGameState(GameStateEnum.ApplyPassiveAbilities);
        }
    }

    /// <summary>
    /// Turn counters advance on both sides before the team is checked, so turnCount grows even on
    /// the losing turn.
    /// </summary>
    public void OnFightResolved(FightResolver sender) {
        if (GameState == GameStateEnum.Fighting) {
            teamController.EndTurn();
            waveController.EndTurn();
            turnCount++;
            if (teamController.isTeamDead()) {
                PlayerDefeated();
            }
            else {
                ContinueFight();
            }
        }
    }

    /// <summary>
    /// When migration is due but ChangeToNextWave returns false, no state is set and the game stays
    /// in Fighting.
    /// </summary>
    private void ContinueFight() {
        if (waveController.ShouldMigrate()) {
            if (waveController.ChangeToNextWave()) {
                waveController.DoSpawnNewUnit();
                SetGameState(GameStateEnum.Running);
            }
        }
        else {
			// Outside bot play the pre-positioning delay runs before positioning; bots go straight
			// to TeamPositioning.
			if (!TestGameplay.IsBotPlay)
			{
				SetGameState(GameStateEnum.PrePositioning);
				StartCoroutine(ChangeToTeamPositioningWithDelay(prePositioningDuration));
			}
			else
			{
				SetGameState(GameStateEnum.TeamPositioning);
			}
        }
    }

    /// <summary>
    /// The state changes to GameEnded before OnPlayerDefeated is raised, so its handlers see the
    /// game ended with the win flag false.
    /// </summary>
    public void PlayerDefeated() {
        isPlayerWin = false;
        SetGameState(GameStateEnum.GameEnded);

        if (OnPlayerDefeated != null)
            OnPlayerDefeated(this);
    }

    /// <summary>
    /// Revive resumes through ContinueFight, leaving GameEnded for the next wave or positioning
    /// state.
    /// </summary>
    public void DoRevivePlayer() {
        if (OnRevived != null)
            OnRevived(this);

        ContinueFight();
    }

    public void OnLastWaveDefeated(WavesController sender) {
        // Set before OnPlayerWin and before GameEnded so handlers of both read the win.
        isPlayerWin = true;

        if (OnPlayerWin != null)
            OnPlayerWin(this);

        // A routine already pending is not started again.
        if (preEndDelayRoutine == null)
        {
			if (!TestGameplay.IsBotPlay)
			{
				preEndDelayRoutine = StartCoroutine(PreEndDelayRoutineBody());	
			}
			else
			{
				SetGameState(GameStateEnum.GameEnded);
			}
        }
    }

    /// <summary>
    /// The chest collector is activated first, then the routine waits preEndDuration and any
    /// gameEndBlocking before ending the game.
    /// </summary>
    private IEnumerator PreEndDelayRoutineBody() {
        chestCollector.Activate();
        yield return new WaitForSeconds(preEndDuration);
        while (gameEndBlocking) {
            yield return null;
        }
        preEndDelayRoutine = null;
        SetGameState(GameStateEnum.GameEnded);
    }
		
	public void OnPassiveAbilitiesApplied(AbilityController sender) {
	    SetGameState(GameStateEnum.Fighting);
	}
	#endregion

	#region quit & pause
	public void OnQuitButtonPressed(GameplayUIController sender) {
        sender.OnQuitLevel();
        QuitGame();
    }

    /// <summary>
    /// Resets the time stop controller, fills the screen with the transition, then switches to the
    /// world map scene.
    /// </summary>
    public void QuitGame() {
		if (timeStopController != null) {
			timeStopController.Reset();
		}

		Singleton<TransitionController>.Instance.FillScreen();
		SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap,false);
    }

    public void PauseGame() {
        if (timeStopController != null) { timeStopController.Pause(); }
    }

    public void ResumeGame() {
        if (timeStopController != null) { timeStopController.Resume(); }
    }
	#endregion
}
