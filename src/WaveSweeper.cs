using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sweep the spent wave (Destroy after the player passed the wave).
/// </summary>
public class WaveSweeper : MonoBehaviour {

    /// <summary>
    /// The game play manager.
    /// </summary>
    public GameplayManager gameplayManager;

    /// <summary>
    /// The waves controller.
    /// </summary>
    public WavesController wavesController;

    /// <summary>
    /// The team controller.
    /// </summary>
    public TeamController teamController;

    /// <summary>
    /// The wave generator.
    /// </summary>
    public WaveGenerator waveGenerator;

    /// <summary>
    /// The distance that we think we should destroy the wave.
    /// </summary>
    public float sweepDistance = 10;

    /// <summary>
    /// Time (in seconds) to check the wave need to be swept.
    /// </summary>
    public float sweepInterval = 1.0f;

    /// <summary>
    /// The position of Y coordinate that is below the floor (Or anywhere we want to remove the wave).
    /// </summary>
    public float destroyY = -2;

    /// <summary>
    /// The speed falling through the floor.
    /// </summary>
    public float fallSpeed = -1;

    /// <summary>
    /// The delay before the wave start to fall.
    /// </summary>
    public float destroyDelay;

    /// <summary>
    /// The wave sweeping routine.
    /// </summary>
    private Coroutine waveSweepingRoutine;

	// Use this for initialization
	void Awake() {
		// Listen to WaveController changed event
        this.wavesController.OnWaveChanged += OnWaveChanged;
	}

    /// <summary>
    /// Unsubscribes to match Awake, so the controller does not keep calling a destroyed sweeper.
    /// </summary>
    void OnDestroy()
    {
        // Clean up the event register
        this.wavesController.OnWaveChanged -= OnWaveChanged;
    }

    /// <summary>
    /// Raises the waves controller wave changed event.
    /// </summary>
    void OnWaveChanged(WavesController sender, BaseWave newWave, int currentWave, int originalTotalWave)
    {
        // Any wave change may leave waves to destroy; the start guard keeps only one sweeping
        // routine running.
        StartWaveSweepingRoutine();
    }

    /// <summary>
    /// Starts the wave sweeping routine.
    /// </summary>
    private void StartWaveSweepingRoutine()
    {
        // With nothing to sweep the body would end inside StartCoroutine, before the handle it
        // clears is stored, and no later wave change could start it again.
        if (waveSweepingRoutine == null && wavesController.waveToDestroy.Count > 0)
            this.waveSweepingRoutine = StartCoroutine(WaveSweepingRoutineBody());
    }

    /// <summary>
    /// Waves the sweeping body.
    /// </summary>
    private IEnumerator WaveSweepingRoutineBody()
    {
        // The loop ends once the destroy list is empty; a later wave change restarts it.
        while (gameplayManager.GameState != GameStateEnum.PreGameEnd &&
               gameplayManager.GameState != GameStateEnum.GameEnded
               && wavesController.waveToDestroy.Count > 0)
        {
            // Walks backwards because DoSweepTheWave removes items from this list during the loop.
            int i = wavesController.waveToDestroy.Count - 1;
            while (i >= 0) {
                BaseWave wave = wavesController.waveToDestroy[i];
                float distance = teamController.PlayerTotalDistance - wave.gameObject.transform.position.z;
                // A wave is swept only once the team is more than sweepDistance past it along z.
                if (distance > sweepDistance)
                {
                    DoSweepTheWave(wave);
                }
                i--;
            }

            // Bot play checks every frame instead of waiting, so passed waves are cleared at once.
            if (TestGameplay.IsBotPlay)
                yield return null;
            else
                yield return new WaitForSeconds(sweepInterval);
        }

        // Reset so StartWaveSweepingRoutine can start a fresh routine later.
        this.waveSweepingRoutine = null;
    }

    /// <summary>
    /// Sweeps one wave (Destroy the spent wave that the player has already passed).
    /// </summary>
    public void DoSweepTheWave(BaseWave sweepingWave)
    {
        // Removed first so the sweeping loop never handles the same wave twice while it falls.
        this.wavesController.waveToDestroy.Remove(sweepingWave);

        if (TestGameplay.IsBotPlay)
            GameObject.Destroy(sweepingWave.gameObject);
        else
            StartCoroutine(FallAndDestroy(sweepingWave));
    }

    /// <summary>
    /// Falls the and destroy the waiting wave after delay. Played a very simple fall animation.
    /// </summary>
    private IEnumerator FallAndDestroy(BaseWave sweepingWave)
    {
        yield return new WaitForSeconds(this.destroyDelay);

        Vector3 startPosition = sweepingWave.transform.position;
        Vector3 targetPosition = startPosition;
        targetPosition.y = this.destroyY;

        // With the defaults, -2 / -1 gives a two second fall; both values need the same sign for a
        // positive duration.
        float duration = this.destroyY / this.fallSpeed;
        float startTime = Time.timeSinceLevelLoad;
        float currentDuration = 0;
        while (currentDuration <= duration)
        {
            currentDuration = Time.timeSinceLevelLoad - startTime;

            // Can slightly exceed 1 on the last frame; Vector3.Lerp clamps it, so the wave stops
            // at destroyY.
            float nomalizedDuration = currentDuration / duration;
            Vector3 currentPosition = Vector3.Lerp(startPosition, targetPosition, nomalizedDuration);
            sweepingWave.transform.position = currentPosition;

            yield return null;
        }

        GameObject.Destroy(sweepingWave.gameObject);
    }
}
