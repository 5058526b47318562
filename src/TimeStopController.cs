/*
 * Owns Time.timeScale during gameplay: a toggled speed-up, pause and resume, and smooth ramps
 * between scales. Each ramp is a coroutine that eases timeScale every frame by unscaled delta
 * time. Starting either ramp stops the other, so at most one runs. Game-state changes drive the
 * ramps: game end, or entering team positioning while sped up, ramps back to 1, and any other
 * state while sped up ramps up. While paused the ramps keep looping but leave the scale alone.
 */
using System.Collections;
using UnityEngine;

public class TimeStopController : MonoBehaviour
{
    public GameplayManager gameplayManager;
    public TeamController teamController;

    private Coroutine speedUpRoutine;
    private Coroutine timeContinueRoutine;
    private bool isPause, isSpeedUp;
    /// <summary>
    /// Defaults to 1, so a Resume with no earlier Pause restores normal speed.
    /// </summary>
    private float timeBeforePause = 1;

    public float speedUpTimeScale = 2;
    public float timeChangeDuration = 0.5f;

    public bool IsSpeedUp
    {
        get
        {
            return isSpeedUp;
        }
        set
        {
            isSpeedUp = value;
        }
    }

    public bool IsPause
    {
        get
        {
            return isPause;
        }
    }

    void Awake()
    {
        gameplayManager.OnGameStateChanged += OnGameStateChanged;
    }

    void OnDestroy()
    {
        gameplayManager.OnGameStateChanged -= OnGameStateChanged;
    }

    void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // Game end ramps back to 1 but leaves the speed-up flag as it is.
        if (newState == GameStateEnum.GameEnded)
        {
            StartTimeContinueRoutine();
        }
        else if (newState == GameStateEnum.TeamPositioning && IsSpeedUp)
        {
            StartTimeContinueRoutine();
        }
        else if (newState != GameStateEnum.TeamPositioning && IsSpeedUp)
        {
            StartSpeedUpRoutine();
        }
    }

    public void ToggleSpeedUp()
    {
        // Turning speed-up off ramps down at once; turning it on during team positioning only sets
        // the flag, and the ramp starts at the next state change.
        if (IsSpeedUp)
        {
            isSpeedUp = false;
            StartTimeContinueRoutine();
        }
        else
        {
            isSpeedUp = true;
            if (gameplayManager.GameState != GameStateEnum.TeamPositioning)
            {
                StartSpeedUpRoutine();
            }
            // The first time speed-up is turned on, the tutorial lesson is marked finished.
            string tutId = "x2_speed";
            if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(tutId))
            {
                ApiHandleService<TutorialService>.Instance.FinishLesson(tutId);
            }
        }
    }

    public void StartSpeedUpRoutine()
    {
        // Ramps reset and quit when the component is disabled, so it is enabled before one starts.
        enabled = true;
        // Only the other kind of ramp is stopped; a ramp of the same kind already running is kept,
        // not restarted.
        StopAllTimeRoutine(speedUpRoutine);
        if (speedUpRoutine == null)
        {
            speedUpRoutine = StartCoroutine(SpeedUpRoutineBody());
        }
    }

    public void StartTimeContinueRoutine()
    {
        enabled = true;
        StopAllTimeRoutine(timeContinueRoutine);
        if (timeContinueRoutine == null)
        {
            timeContinueRoutine = StartCoroutine(TimeContinueRoutineBody());
        }
    }

    /// <summary>
    /// A null except stops both ramps and clears their handles.
    /// </summary>
    void StopAllTimeRoutine(Coroutine except = null)
    {
        if (speedUpRoutine != null && speedUpRoutine != except)
        {
            StopCoroutine(speedUpRoutine);
            speedUpRoutine = null;
        }
        if (timeContinueRoutine != null && timeContinueRoutine != except)
        {
            StopCoroutine(timeContinueRoutine);
            timeContinueRoutine = null;
        }
    }

    public void Pause()
    {
        // Captures a mid-ramp scale too, for example 1.6; Resume restores 1.6, and the
        // still-running ramp carries on from there.
        timeBeforePause = Time.timeScale;
        isPause = true;
        Time.timeScale = 0;
    }

    public void Resume()
    {
        Time.timeScale = timeBeforePause;
        isPause = false;
    }

    public void Reset()
    {
        // Snaps straight to normal speed with no ramp and leaves the component disabled.
        StopAllTimeRoutine(null);
        enabled = false;
        isPause = false;
        Time.timeScale = 1;
    }

    private IEnumerator SpeedUpRoutineBody()
    {
        // Exits at once if the scale already equals or exceeds the target.
        while(Time.timeScale < speedUpTimeScale)
        {
            if (!enabled)
            {
                Reset();
                break;
            }

            if (!isPause)
            {
                float diff = Mathf.Abs(Time.timeScale - speedUpTimeScale);
                // Lerp stalls a few float steps short of the target, so the ramp ends within 0.001.
                if (diff < 0.001f)
                {
                    Time.timeScale = speedUpTimeScale;
                    diff = 0;
                    break;
                }
                // The step is a fraction of the remaining gap: at 60 fps with a 0.5 s duration t
                // is about 0.033, so 1 becomes about 1.033 on the first frame, and each later
                // frame closes about 3.3% of what remains.
                Time.timeScale = Mathf.Lerp(Time.timeScale, speedUpTimeScale, Time.unscaledDeltaTime/timeChangeDuration);
            }
            yield return null;
        }
        // Clearing the handle lets the next StartSpeedUpRoutine launch a new ramp.
        speedUpRoutine = null;
    }

    private IEnumerator TimeContinueRoutineBody()
    {
        // The exact test relies on the snap below to end the loop.
        while(Time.timeScale != 1)
        {
            if (!enabled)
            {
                Reset();
                break;
            }

            if (!isPause)
            {
                // Eases toward 1 from either side, so it works after speed-up as well as from a
                // slower scale.
                float scale = Mathf.Lerp(Time.timeScale, 1, Time.unscaledDeltaTime/timeChangeDuration);
                if (Mathf.Abs(1 - scale) < 0.001f)
                {
                    Time.timeScale = 1;
                    break;
                }
                Time.timeScale = scale;
            }
            yield return null;
        }
        timeContinueRoutine = null;
    }
}
