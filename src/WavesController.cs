using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Manage all enemy waves in the battle round.
/// </summary>
public class WavesController : MonoBehaviour, ITroopController {

    /// <summary>
    /// Reference to the WaveGenerator.
    /// </summary>
    public WaveGenerator waveGenerator;

    /// <summary>
    /// Reference to the WaveSweeper
    /// </summary>
    public WaveSweeper waveSweeper;

    /// <summary>
    /// Reference to the LevelInitializer
    /// </summary>
    public LevelInitializer levelInitializer;

    /// <summary>
    /// The list of wave that has not been destroyed.
    /// </summary>
    [SerializeField]
    private List<BaseWave> waveList = new List<BaseWave>();

    /// <summary>
    /// The list of wave that is waiting to be destroyed.
    /// </summary>
    [HideInInspector]
    public List<BaseWave> waveToDestroy = new List<BaseWave>();

    /// <summary>
    /// List of dead units in the wave.
    /// </summary>
    public List<BaseCharacterUnit> deadUnitsInWave = new List<BaseCharacterUnit>();

    /// <summary>
    /// The current playing wave.
    /// </summary>
    private int currentWave;

    /// <summary>
    /// The original total wave (Total wave of this round).
    /// </summary>
    private int originalTotalWave;

    /// <summary>
    /// The total opponent.
    /// </summary>
    private int totalOpponent;

    /// <summary>
    /// The killed opponent.
    /// </summary>
    private int killedOpponent;

    /// <summary>
    /// The last wave defeated or not.
    /// </summary>
    private bool lastWaveDefeated;

    /// <summary>
    /// Max number of killed opponent to make the game judge is won when the spawnType is quota.
    /// </summary>
    private int waveQuota;

    /// <summary>
    /// Opponents will be migrated when total opponents <= migrateAtOpponentCount, always when negative.
    /// </summary>
    private int migrateAtOpponentCount;

    /// <summary>
    /// Boss will be migrated when the wave turn count reaches bossMigrateAtTurnCount.
    /// </summary>
    private int bossMigrateAtTurnCount;

    /// <summary>
    /// Type of how waves are generated
    /// </summary>
    private SpawnType spawnType;

    /// <summary>
    /// Lock if raised the OnLastWaveDefeated event, just raised once.
    /// </summary>
    private bool lastWaveDefeatedRaised;

    /// <summary>
    /// currentWave counts from 1; originalTotalWave is the unit info count passed on by the
    /// generator.
    /// </summary>
    public delegate void WaveChangedHandler(WavesController sender, BaseWave newWave, int currentWave, int originalTotalWave);
    public delegate void LastWaveDefeatedHandler(WavesController sender);

    /// <summary>
    /// Raised when a new wave come to position.
    /// </summary>
    public event WaveChangedHandler OnWaveChanged;

    /// <summary>
    /// Raised when the last wave defeated.
    /// </summary>
    public event LastWaveDefeatedHandler OnLastWaveDefeated;

    /// <summary>
    /// The current wave.
    /// </summary>
    public int CurrentWave {
        get { return this.currentWave; } 
    }

    public void AddUnitToDeadList(BaseCharacterUnit unit)
    {
        // Ignores duplicates so a unit reported dead twice is counted once.
        if (!deadUnitsInWave.Contains(unit))
        {
            deadUnitsInWave.Add(unit);
        }
    }

    /// <summary>
    /// The wave quota.
    /// </summary>
    public int WaveQuota {
        get { return this.waveQuota; }
    }


    /// <summary>
    /// With no generator the controller never learns totals or new waves, so it only warns and
    /// stays idle.
    /// </summary>
    void Awake()
    {
        // Listen to the wave created from generator
        if (this.waveGenerator == null)
        {
            ConsoleLog.LogWarning("Missing Wave Generator");
            return;
        }

        this.waveGenerator.OnGeneratorInitialized += OnGeneratorInitialized;
        this.waveGenerator.OnWaveCreated += OnWaveCreated;
    }

    void OnDestroy()
    {
        if (this.waveGenerator == null)
        {
            return;
        }

        this.waveGenerator.OnGeneratorInitialized -= OnGeneratorInitialized;
        this.waveGenerator.OnWaveCreated -= OnWaveCreated;
    }

    /// <summary>
    /// Init with the specified waveQuota, migrateAtOpponentCount, bossMigrateAtOpponentCount and spawnType.
    /// </summary>
    public void Init(int waveQuota, int migrateAtOpponentCount, int bossMigrateAtOpponentCount, SpawnType spawnType)
    {
        this.waveQuota = waveQuota;
        this.migrateAtOpponentCount = migrateAtOpponentCount;
        this.bossMigrateAtTurnCount = bossMigrateAtOpponentCount;
        this.spawnType = spawnType;
    }

    /// <summary>
    /// Raises the generator initialized event.
    /// </summary>
    public void OnGeneratorInitialized(WaveGenerator sender, int totalOpponent, int totalWave)
    {
        this.originalTotalWave = totalWave;
        this.totalOpponent = totalOpponent;
    }

    /// <summary>
    /// Raises the on wave created event.
    /// </summary>
    private void OnWaveCreated(WaveGenerator sender, BaseWave newWave, int createdWave)
    {
        // Add new wave to wave list
        if (newWave != null)
            this.waveList.Add(newWave);

        // If the list is not empty (the first wave) and current wave is zero (no wave)
        // Then start the wave number
        if (this.waveList.Count > 0 && this.currentWave == 0)
        {
            // Counting starts at 1 only when the first board arrives; later creations leave the
            // number alone.
            this.currentWave = 1;

            if (this.OnWaveChanged != null)
            {
                this.OnWaveChanged(this, GetCurrentWave(), currentWave, originalTotalWave);
            }
        }
    }

    /// <summary>
    /// Gets the current wave.
    /// </summary>
    /// <returns> The current wave.</returns>
    public BaseWave GetCurrentWave()
    {
        BaseWave waveResult = null;
        if (this.waveList.Count > 0)
        {
            // The front of the list is always the wave in play; ChangeToNextWave removes it to
            // move ahead.
            waveResult = this.waveList[0];
        }

        return waveResult;
    }

    /// <summary>
    /// When should the game migrate opponent units in case it is too hard to the player?
    /// Determined by the opponent AI count and boss turn.
    /// </summary>
    public bool ShouldMigrate()
    {
        BaseWave currentWave = GetCurrentWave();

        bool isBossInWave = IsBossInWave();
        
        // Migrate when monster <=.. , or boss turn and turn >= ..
        return (this.migrateAtOpponentCount < 0) ||
               (this.GetAliveUnitCount() <= this.migrateAtOpponentCount) ||
               (isBossInWave && currentWave.WaveTurnCount >= this.bossMigrateAtTurnCount); 
    }

    public void BossDefeated()
    {
        this.lastWaveDefeated = true;
    }

    /// <summary>
    /// Change to a new wave, previous wave is destroyed.
    /// </summary>
    public bool ChangeToNextWave()
    {
        bool changeWaveSuccess = false;

        BaseWave currentWave = GetCurrentWave();
        if (currentWave != null)
        {
            // Dead units are counted before the wave is removed, since they are not migrated and
            // would otherwise be missed.
            UpdateKilledCount(currentWave);

            // Check whether every opponent is killed if it's a quota spawn type
            if (spawnType == SpawnType.FIFO)
            {
                if (this.killedOpponent >= this.totalOpponent)
                {
                    // Last opponent defeated
                    this.lastWaveDefeated = true;
                }
            }

            // Remove current processing wave
            this.waveList.Remove(currentWave);

            // Make sure we have one for processing
            if (this.waveList.Count == 0)
            {
                // A next board must exist before DoMigrate, which moves survivors into
                // GetCurrentWave.
                waveGenerator.CreateNewWave();
            }

            // Add to the wave to destroy
            this.waveToDestroy.Add(currentWave);
            // Bot play destroys passed waves right away instead of waiting for the sweeper's
            // distance check.
            if (TestGameplay.IsBotPlay)
            {
                for (int i = waveToDestroy.Count - 1; i >= 0; i--)
                {
                    this.waveSweeper.DoSweepTheWave(waveToDestroy[i]);
                }
            }
        }

        if (!this.lastWaveDefeated)
        {
            // Increase wave number
            this.currentWave++;

            // currentWave here is the local board just removed, so survivors move from it to the
            // new front wave.
            DoMigrate(currentWave);

            // Fire action
            if (this.OnWaveChanged != null)
            {
                this.OnWaveChanged(this, GetCurrentWave(), this.currentWave, originalTotalWave);
            }
            
            changeWaveSuccess = true;
        }
        else
        {
            // The event fires at most once, however many times ChangeToNextWave is called after
            // the last wave.
            if (this.OnLastWaveDefeated != null && !lastWaveDefeatedRaised)
            {
                this.OnLastWaveDefeated(this);
            }
            lastWaveDefeatedRaised = true;
        }
        
        return changeWaveSuccess;
    }

    /// <summary>
    /// Migrate alive unit from previous wave to current wave
    /// </summary>
    /// <param name="sourceWave">Source wave to migrate from</param>
    void DoMigrate(BaseWave sourceWave)
    {
        // Clear old array
        deadUnitsInWave.Clear();

        BaseWave destinationWave = GetCurrentWave();

        // First - Move the alive boss (trigger boss life duration if defined)
        // Boss only has one unit
        BossUnit bossUnit = sourceWave.waveUnits.Where(unit => unit is BossUnit)
            .Select(unit => unit as BossUnit).FirstOrDefault();
        // The boss moves first with allowReplace so it gets its slot before regular
        // opponents fill the board.
        if (bossUnit != null && !bossUnit.IsDead && bossUnit.gameObject != null)
        {
            // First try to migrate to the original position
            destinationWave.AddUnitToSlots(bossUnit, bossUnit.unitPosition, allowReplace: true, teleportPosition: false);

            // Then remove it from current wave
            sourceWave.waveUnits.Remove(bossUnit);
        }

        // Moved opponents stay in the source list; only the boss is removed, so the loop index
        // stays valid.
        for (int i = 0; i < sourceWave.waveUnits.Count; i++)
        {
            // Graves are not migrated, destroy the ones left in the wave
            GraveUnit grave = sourceWave.waveUnits[i] as GraveUnit;
            if (grave != null && !grave.IsDead)
            {
                grave.DestroyGrave();
            }

            // Then migrate opponent unit
            OpponentUnit opponentUnit = sourceWave.waveUnits[i] as OpponentUnit;
            if (opponentUnit != null && !opponentUnit.IsDead && opponentUnit.gameObject != null)
            {
                destinationWave.AddUnitToSlots(opponentUnit, opponentUnit.unitPosition, allowReplace: false, teleportPosition: true);
            }
        }
    }

    /// <summary>
    /// Ends the turn.
    /// </summary>
    public void EndTurn()
    {
        BaseWave wave = GetCurrentWave();
        // Throws if there is no current wave; it assumes a wave is in play.
        for (int i = 0; i < wave.waveUnits.Count; i++)
        {
            BaseGameUnit unit = wave.waveUnits[i];

            // Opponent unit
            OpponentUnit aiUnit = unit as OpponentUnit;
            if (aiUnit != null && !aiUnit.IsDead && aiUnit.gameObject != null)
            {
                aiUnit.EndTurn();
            }
            else
            {
                // Grave unit
                if (unit != null && aiUnit == null && unit.gameObject != null)
                {
                    unit.EndTurn();
                }
            }
        }
    }

    /// <summary>
    /// Gets the alive unit count (Use for boss migrate calculation only).
    /// </summary>
    /// <returns>The alive unit count.</returns>
    public int GetAliveUnitCount()
    {
        BaseWave wave = GetCurrentWave();

        // Total unit in wave (grave will not counted)
        int count = 0;
        if (wave != null && wave.waveUnits != null && wave.waveUnits.Count > 0)
        {
            for (int i = 0; i < wave.waveUnits.Count; i++)
            {
                OpponentUnit aiUnit = wave.waveUnits[i] as OpponentUnit;
                if (aiUnit != null && !aiUnit.IsDead && aiUnit.gameObject != null)
                {
                    // Count only the alive opponent units
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Is the boss in the wave?
    /// </summary>
    public bool IsBossInWave() {
        bool result = false;
        BaseWave wave = GetCurrentWave();
        if (wave != null && wave.waveUnits != null)
        {
            result = wave.waveUnits.Where(unit => unit is BossUnit).Count() > 0;
        }

        return result;
    }

    /// <summary>
    /// Is the boss wave?
    /// </summary>
    /// <returns>The boss wave.</returns>
    public bool IsBossWave() {
        bool result = false;
        // True only on the exact boss spawn turn, unlike the spawn check in WaveGenerator, which
        // uses >=.
        result = this.waveGenerator.BossSpawnTurn == this.currentWave;
        return result;
    }

    /// <summary>
    /// Dos the spawn new unit.
    /// </summary>
    public void DoSpawnNewUnit()
    {
        waveGenerator.SpawnUnitsInWave();
    }

    /// <summary>
    /// Updates the killed count of the battle round.
    /// </summary>
    private void UpdateKilledCount(BaseWave currentWaveObj)
    {
        // Go through all opponents in the wave
        for (int i = 0; i < currentWaveObj.waveUnits.Count; i++)
        {
            OpponentUnit unit = currentWaveObj.waveUnits[i] as OpponentUnit;
            // Uses Unity's object check, so destroyed units are not counted as kills.
            if (unit && unit.IsDead)
            {
                this.killedOpponent++;
            }
        }
    }

    /// <summary>
    /// Gets the boss characterUnit in current wave
    /// </summary>
    /// <returns></returns>
    public BossUnit GetTheBoss()
    {
        BossUnit boss = null;
        // Throws if there is no current wave; returns null when no boss is in it.
        foreach (var unit in GetCurrentWave().waveUnits)
        {
            boss = unit as BossUnit;
            // found the boss
            if (boss != null)
            {
                break;
            }
        }
        return boss;
    }
    
    public int GetAmountOfDeadUnits()
    {
        return this.deadUnitsInWave.Count;
    }

    /// <summary>
    /// Get Maximum usages of player abilities per 1 turn
    /// </summary>
    public int GetMaxAbilitiesUsagePerTurn()
    {
        return levelInitializer.GetOpponentMaxAbilitiesUsagePerTurn();
    }
}
