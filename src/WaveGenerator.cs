using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Generates waves of enemy units and places them in the game.
/// </summary>
public class WaveGenerator : MonoBehaviour {

    /// <summary>
    /// Reference to the gameplay manager which is managing this battle round.
    /// </summary>
    public GameplayManager gameplayManager;

    /// <summary>
    /// Reference to the gameplay matchmaker.
    /// </summary>
    public GameplayMatchMaker matchmaker;

    /// <summary>
    /// Reference to the team controller.
    /// </summary>
    public TeamController teamController;

    /// <summary>
    /// The team member positioning.
    /// </summary>
    public TeamMemberPositioning teamPositioning;

    /// <summary>
    /// An unit factory to create the wave units.
    /// </summary>
    public UnitFactory unitFactory;

    /// <summary>
    /// The cast ability view component
    /// </summary>
    public CastAbilityView castAbilityView;

    /// <summary>
    /// The prefab used to create the wave objects.
    /// </summary>
    public GameObject wavePrefab;

    /// <summary>
    /// The wave container.
    /// </summary>
    public GameObject waveContainer;

    /// <summary>
    /// The dimension of the board.
    /// </summary>
    private IntVector2 boardDimension;

    /// <summary>
    /// The type of how waves are generated.
    /// </summary>
    private SpawnType spawnType;

    /// <summary>
    /// How many opponent are spawned each time a wave is created?
    /// It should be greater than 0, unlimited spawn type is triggered when spawnLimit <= 0.
    /// </summary>
    private int spawnLimit;

    /// <summary>
    /// How many opponent are spawned when the first wave is created?
    /// </summary>
    private int firstWaveSpawnLimit;

    /// <summary>
    /// The turn that the boss will be spawned. Only relevant if bossUnit is not null.
    /// </summary>
    private int bossSpawnTurn;

    /// <summary>
    /// The information of the boss unit to spawn at boss turn.
    /// </summary>
    private UnitInfoVO bossUnit;

    /// <summary>
    /// How many opponent are spawned when we create the boss opponent in the boss wave?
    /// </summary>
    private int bossWaveSpawnLimit;

    /// <summary>
    /// The stats modifier to apply on all the wave units.
    /// </summary>
    private StatsModifier statsModifier;

    /// <summary>
    /// The character list
    /// </summary>
    private Dictionary<string, OpponentCharacter> opponentCharacterList;

    /// <summary>
    /// The units Info List
    /// </summary>
    private List<UnitInfoVO> unitInfoList;

    /// <summary>
    /// The initial Z position of the player.
    /// </summary>
    private float initialPositionZ;

    /// <summary>
    /// The wave creation routine.
    /// </summary>
    private Coroutine waveCreationRoutine;

    /// <summary>
    /// The number of wave created
    /// </summary>
    private int createdWave;

    /// <summary>
    /// The element weight
    /// </summary>
    private Dictionary<string, double> elementWeight;

    /// <summary>
    /// Time (in seconds) to check when should we create a new wave.
    /// </summary>
    public float creationInterval = 1.0f;

    /// <summary>
    /// The distance from one wave to another.
    /// </summary>
    public float wavesDistance = 70;

    /// <summary>
    /// How far away from the current wave that makes us think we should create a new wave?
    /// </summary>
    public float waveTriggerDistance = 70;

    /// <summary>
    /// Raised after each new wave board is placed; createdWave is 1 for the first wave and counts
    /// up by one per call.
    /// </summary>
    public event WaveCreatedHandler OnWaveCreated;
    public delegate void WaveCreatedHandler(WaveGenerator sender, BaseWave newWave, int createdWave);

    /// <summary>
    /// Raised once per SetWavesInfo call, only if a handler is attached at that moment; totalWave
    /// is the count of the unit info list, not of boards.
    /// </summary>
    public event GeneratorInitializedHandler OnGeneratorInitialized;
    public delegate void GeneratorInitializedHandler(WaveGenerator sender, int totalOpponent, int totalWave);

    public int BossSpawnTurn
    {
        get { return this.bossSpawnTurn; }
    }

    /// <summary>
    /// Subscribes in Awake, so gameplayManager must be assigned in the inspector before this object
    /// wakes or this throws.
    /// </summary>
    void Awake()
    {
        this.gameplayManager.OnGameStateChanged += OnGameStateChanged;
    }

    void OnDestroy()
    {
        this.gameplayManager.OnGameStateChanged -= OnGameStateChanged;
    }

    /// <summary>
    /// Sets the information of all waves in this battle round.
    /// </summary>
    public void SetWavesInfo(List<UnitInfoVO> newUnitInfo, SpawnType spawnType, int bossSpawnTurn, UnitInfoVO bossUnit,
        int spawnLimit, int firstWaveSpawnLimit, int bossWaveSpawnLimit, StatsModifier statsModifier,
        Dictionary<string, double> elementWeight,
        Dictionary<string, OpponentCharacter> newCharacterList, IntVector2 boardDimension)
    {
        // Just assign value, use later in CreateNewWave() and SpawnUnitsInWave()
        this.boardDimension = boardDimension;
        this.unitInfoList = newUnitInfo;
        this.elementWeight = elementWeight;

        this.spawnType = spawnType;
        this.bossSpawnTurn = bossSpawnTurn;
        this.bossUnit = bossUnit;
        this.spawnLimit = spawnLimit;
        this.statsModifier = statsModifier;

        // Zero or negative falls back to spawnLimit, so the first wave uses the normal limit
        // unless a positive override is given.
        if (firstWaveSpawnLimit > 0)
            this.firstWaveSpawnLimit = firstWaveSpawnLimit;
        else
            this.firstWaveSpawnLimit = spawnLimit;

        // Same fallback as the first wave: only a positive boss wave limit overrides spawnLimit.
        if (bossWaveSpawnLimit > 0)
            this.bossWaveSpawnLimit = bossWaveSpawnLimit;
        else
            this.bossWaveSpawnLimit = spawnLimit;

        this.opponentCharacterList = newCharacterList;

        // The total of enemy is the number of opponent + the boss (Max is one boss unit)
        if (OnGeneratorInitialized != null)
        {
            // Counts only NormalOpponent entries, plus one if a boss is set; e.g. 5 normal entries
            // and a boss give 6.
            int totalOpponent = 0;
            foreach (var unitInfo in newUnitInfo)
                if (unitInfo.type == UnitTypeEnum.NormalOpponent)
                    totalOpponent++;
            if (bossUnit != null)
                totalOpponent++;

            OnGeneratorInitialized(this, totalOpponent, this.unitInfoList.Count);
        }
    }

    private bool IsOpponentUnit(UnitInfoVO unit)
    {
        return unit.type == UnitTypeEnum.BossOpponent || unit.type == UnitTypeEnum.NormalOpponent;
    }

    /// <summary>
    /// Leaving the Initializing state starts wave creation and fills the first wave; the coroutine guard
    /// keeps a repeat transition from starting a second routine.
    /// </summary>
    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // After choosing the team of characters
        if (oldState == GameStateEnum.Initializing)
        {
            // Start creating waves
            InitWaveCreation();

            // And spawn units in the first wave
            SpawnUnitsInWave(isFirstWave:true);
        }

        // Stop wave generator when combining result or game is ended
        if (newState == GameStateEnum.PreGameEnd || newState == GameStateEnum.GameEnded)
        {
            // Stopping here and the loop check in the routine body both end creation, so either
            // path leaves waveCreationRoutine null.
            StopWaveCreationRoutine();
        }
    }

    /// <summary>
    /// Inits the creation.
    /// </summary>
    private void InitWaveCreation()
    {
        // Player is not moving at this time so use current position
        this.initialPositionZ = this.teamController.PlayerTotalDistance;

        // Start the wave creating background process
        StartWaveCreationRoutine();
    }

    /// <summary>
    /// Starts the wave creation routine (Use when the game starts).
    /// </summary>
    private void StartWaveCreationRoutine()
    {
        // Only one creation routine may run; the null check depends on the field being reset
        // whenever the routine stops.
        if (waveCreationRoutine == null)
            this.waveCreationRoutine = StartCoroutine(WaveCreationRoutineBody());
    }

    /// <summary>
    /// Stops the wave creation routine.
    /// </summary>
    private void StopWaveCreationRoutine()
    {
        if (waveCreationRoutine != null)
        {
            StopCoroutine(waveCreationRoutine);
            this.waveCreationRoutine = null;
        }
    }

    /// <summary>
    /// Waves the creation body.
    /// </summary>
    private IEnumerator WaveCreationRoutineBody()
    {
        while (gameplayManager.GameState != GameStateEnum.PreGameEnd &&
               gameplayManager.GameState != GameStateEnum.GameEnded)
        {
            // A wave is made only once the team has passed the trigger point for the next wave,
            // checked every creationInterval seconds.
            if (teamController.PlayerTotalDistance > GetCreationTriggerPositionZ())
            {
                CreateNewWave();

                // Just create 1 wave during the bot playing to save performance
                if (TestGameplay.IsBotPlay)
                    break;
            }

            yield return new WaitForSeconds(creationInterval);
        }

        // Reset so StartWaveCreationRoutine can start a new routine after the loop ends by itself.
        this.waveCreationRoutine = null;
    }

    /// <summary>
    /// Create a new opponent wave and put it in front of the team (Just creates the board, no unit is created here).
    /// </summary>
    public void CreateNewWave()
    {
        // Determine the new wave position
        float newWavePositionZ = GetNewWavePositionZ();
        Vector3 newWavePosition = new Vector3(0, 0, newWavePositionZ);

        // Instantiate the wave prefab
        GameObject newWave = Instantiate(wavePrefab);
        newWave.transform.position = newWavePosition;
        newWave.transform.parent = waveContainer.transform;

        BaseWave baseWave = newWave.GetComponent<BaseWave>();
        // The board must be sized before the wave is announced, since listeners read the current
        // wave and units are placed into it later.
        baseWave.board.InternalBoard.SetDimension(boardDimension, true);

        // Add GameplayManager to SelectionUIController
        SelectionUIController selectionUIController = baseWave.board.GetComponent<SelectionUIController>();
        if (selectionUIController != null)
            selectionUIController.SetGameplayManager(gameplayManager);

        // Calculate adjacent indices for slot highlight when preview embedding
        BoardHighlightEffectController boardHighlightEffectController = baseWave.board.GetComponent<BoardHighlightEffectController>();
        // Optional component; boards without it are still valid waves.
        if (boardHighlightEffectController != null)
            boardHighlightEffectController.Init(this.teamPositioning, this.matchmaker);

        // The first wave creates is number one
        this.createdWave++;

        // We created a new wave
        if (OnWaveCreated != null)
        {
            // The counter is bumped before raising, so GetNewWavePositionZ already returns the
            // next wave's position inside handlers.
            OnWaveCreated(this, baseWave, this.createdWave);
        }
    }

    /// <summary>
    /// Spawns the units in the new wave.
    /// </summary>
    public void SpawnUnitsInWave(bool isFirstWave = false)
    {
        // WavesController must sit on the same GameObject as this generator.
        WavesController wavesController = GetComponent<WavesController>();

        // Get the newest wave (just created)
        BaseWave newestWave = wavesController.GetCurrentWave();

        // Get the boss at boss turn
        UnitInfoVO wantedBossUnit = null;

        // We spawn the boss when the unit list in the wave is empty
        // Then remove the boss info to prevent the spawn can't be triggered at the next wave
        if ((wavesController.CurrentWave >= this.bossSpawnTurn && this.bossUnit != null) ||
            (newestWave.waveUnits.Count == 0 && this.unitInfoList.Count == 0))
        {
            // The boss is consumed here, so it spawns at most once even if this condition holds
            // again on later waves.
            wantedBossUnit = this.bossUnit;
            this.bossUnit = null;
        }

        // Get the current prefab to spawn (Check boss wave)
        int currentPrefabLimit = this.spawnLimit;
        // In a boss wave the limit counts survivors; e.g. a boss wave limit of 4 with 3 alive
        // opponents leaves room for 1 new unit.
        if (wantedBossUnit != null || wavesController.IsBossInWave())
        {
            currentPrefabLimit = this.bossWaveSpawnLimit - wavesController.GetAliveUnitCount();
        }
        else if (isFirstWave)
        {
            currentPrefabLimit = this.firstWaveSpawnLimit;
        }

        // Bot play skips the log because a zero or negative limit is expected there.
        if (currentPrefabLimit <= 0 && !TestGameplay.IsBotPlay)
            ConsoleLog.LogError("SpawnLimit must greater than 0");

        // Spawn opponents
        newestWave.InitWave(this.unitInfoList, this.elementWeight,
            this.opponentCharacterList, this.spawnType,
            wantedBossUnit, currentPrefabLimit,
            this.statsModifier, this.unitFactory,
            this.castAbilityView);
    }

    /// <summary>
    /// Calculate the new wave position.
    /// </summary>
    /// <returns>The new wave position z.</returns>
    public float GetNewWavePositionZ()
    {
        // For first wave should apply offset to maintain correct position of floor
        var firstWaveShiftPosition = GetFirstWaveShiftPosition();

        // Has any delay?
        if (firstWaveShiftPosition != 0)
        {
            // Generator created wave #1 when signal ready, wave #2 are moving with the team controller.
            // 1st wave is created separated because it may be affected by the position shift.
            if (createdWave == 0) // First opponent
                return initialPositionZ + firstWaveShiftPosition;
            else // Add shifting position after shifting when creating
                return initialPositionZ + firstWaveShiftPosition + (createdWave * wavesDistance);
        }

        // Last position of the team + wave distance * num of wave
        return initialPositionZ + (createdWave + 1) * wavesDistance;
    }

    /// <summary>
    /// Determine the trigger position of creating new wave.
    /// </summary>
    /// <returns>The creation trigger position z.</returns>
    private float GetCreationTriggerPositionZ() {
        // Subtracting the shift makes the trigger the same for every wave; e.g. with no shift,
        // distance 70 and trigger 70, wave 2 (createdWave 1) sits at start+140 and triggers at
        // start+70.
        return GetNewWavePositionZ() - waveTriggerDistance - GetFirstWaveShiftPosition();
    }

    /// <summary>
    /// The first wave shift position.
    /// </summary>
    /// <returns></returns>
    float GetFirstWaveShiftPosition()
    {
        // The camera's distance is nullable; when still unset, running the start camera is
        // expected to fill it in.
        float? distance = Singleton<GameplayStartCameraManager>.Instance.distance;

        // Distance not known yet - run the start camera to determine it
        if (!distance.HasValue)
        {
            Singleton<GameplayStartCameraManager>.Instance.RunCamera();
            distance = Singleton<GameplayStartCameraManager>.Instance.distance;
        }

        // Returns 0 if the camera still reports no distance, which selects the unshifted formula
        // in GetNewWavePositionZ.
        return distance ?? 0; // 0 when not active
    }
}
