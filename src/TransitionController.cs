/*
 * Singleton screen transition that, on Awake, instantiates the TransitionCanvas prefab and drives
 * its Animator by state name. Fade-ins cover the screen, mark it Covered and invoke an optional
 * callback after fadeInDuration. Fade-outs clear the screen and mark it Cleared. The cloud
 * fade-out also raises OnFadeOutCompletedEvent after a wait. Loading any scene other than gameplay
 * or gacha forces a fade-out.
 */
using System.Collections;
using UnityEngine;

public class TransitionController : Singleton<TransitionController>
{
    private readonly string prefabName = "TransitionCanvas";

    private readonly string LevelCompletedIn = "LevelCompletedIn";
    private readonly string LevelCompletedOut = "LevelCompletedOut";

    private readonly string GameOverMessageIn = "GameOverMessageIn";
    private readonly string GameOverMessageOut = "GameOverMessageOut";

    private readonly string UiCloudsFadeOut = "UiCloudsFadeOut";
    private readonly string UiCloudsFadeIn = "UiCloudsFadeIn";

    private readonly string UiFadeOutNoClounds = "UiFadeOutNoClouds";
    private readonly string UiInstantFill = "UiInstantFill";

    [HideInInspector]
    public Canvas canvas;
    private Animator animator;

    /// <summary>
    /// The fade-in state name lasts for one play: PlayWin and PlayLose set it, and PlayFadeIn
    /// resets it to clouds afterwards.
    /// </summary>
    private string fadeInAnimation;
    private string fadeOutAnimation;

    private OnFadeInCompleted callback;

    private float fadeInDuration = 2f;
    private float fadeOutDuration = 2f;

    public delegate void OnFadeInCompleted(TransitionController sender);
    public event OnFadeInCompleted OnFadeOutCompletedEvent;

    public void RaiseOnFadeOutCompletedEvent()
    {
        if(OnFadeOutCompletedEvent != null)
        {
            OnFadeOutCompletedEvent(this);
        }
    }

    private enum TransitionState
    {
        Covered,
        Cleared,
    }

    private TransitionState currentState = TransitionState.Cleared;

    public bool IsCleared()
    {
        return (currentState == TransitionState.Cleared);
    }


    /// <summary>
    /// Protected so instances are not created with new from outside the class hierarchy.
    /// </summary>
    protected TransitionController()
    {
    }

    private void Awake()
    {
        GameObject obj = Util.CreatePrefab( prefabName, transform, true );

        animator = obj.GetComponentInChildren<Animator>();
        canvas = obj.GetComponent<Canvas>();

        fadeInAnimation = UiCloudsFadeIn;
        fadeOutAnimation = UiCloudsFadeOut;
    }

    public void PlayWin(OnFadeInCompleted callback = null)
    {
        fadeInAnimation = LevelCompletedIn;
        PlayFadeIn(callback);
    }

    public void PlayLose(OnFadeInCompleted callback = null)
    {
        fadeInAnimation = GameOverMessageIn;
        fadeOutAnimation = GameOverMessageOut;
        PlayFadeIn(callback);
    }

    public void PlayFadeIn(OnFadeInCompleted callback = null)
    {
        animator.Play(fadeInAnimation);
        fadeInAnimation = UiCloudsFadeIn;

        currentState = TransitionState.Covered;

        Singleton<SoundManager>.Instance.PlayAmbientFromKey(SoundFx.Cloud, false, 1.0f);

        StartCoroutine(CallCallback(callback));
    }

    /// <summary>
    /// Waits the fixed fadeInDuration of 2 s, not the animation's real length. A null callback just
    /// ends the wait.
    /// </summary>
    private IEnumerator CallCallback(OnFadeInCompleted callback)
    {
        yield return new WaitForSeconds(fadeInDuration);
        if (callback != null)
        {
            callback(this);
        }
    }

    private IEnumerator WaitAnimation(float duration, System.Action callback)
    {
        yield return new WaitForSeconds(fadeInDuration);
        if (callback != null)
        {
            callback();
        }
    }

    public void PlayFadeOut( bool forcePlay = false )
    {
        // A screen that is already cleared is left alone, unless forcePlay is set, as on scene
        // load.
        if ((currentState == TransitionState.Cleared) && !forcePlay)
        {
            return;
        }

        fadeOutAnimation = UiCloudsFadeOut;

        animator.Play(fadeOutAnimation);
        
        currentState = TransitionState.Cleared;

        Singleton<SoundManager>.Instance.PlayAmbientFromKey(SoundFx.Cloud, false, 1.0f);

        StartCoroutine(WaitAnimation(fadeOutDuration, RaiseOnFadeOutCompletedEvent));
    }

    public void PlayFadeOutNoClouds( bool forcePlay = false )
    {
        if ( ( currentState == TransitionState.Cleared ) && !forcePlay )
        {
            return;
        }

        fadeOutAnimation = UiFadeOutNoClounds;

        // Normalized time 0 restarts the state from its beginning. This variant plays no sound and
        // raises no completion event.
        animator.Play( fadeOutAnimation, -1, 0f );
        
        currentState = TransitionState.Cleared;
    }

    /// <summary>
    /// Skips the Cleared check, so it always plays and marks the screen Cleared, without raising
    /// OnFadeOutCompletedEvent.
    /// </summary>
    public void PlayFadeOutAfterWinningSeqence()
    {
        animator.Play(LevelCompletedOut);
        fadeOutAnimation = UiCloudsFadeOut;

        currentState = TransitionState.Cleared;

        Singleton<SoundManager>.Instance.PlayAmbientFromKey(SoundFx.Cloud, false, 1.0f);
    }

    public void FillScreen()
    {
        // Covers the screen instantly without changing currentState, so IsCleared still reports
        // the earlier state.
        animator.Play( UiInstantFill );
    }

    //============================= Call back from Unity ================================
    void OnLevelWasLoaded(int level)
    {
        // Gameplay and gacha scenes keep the screen as it is. Every other loaded scene gets a
        // forced cloud fade-out.
        if(Application.loadedLevelName == AppConfig.Scenes.SceneGamePlay.ToString()
            || Application.loadedLevelName == AppConfig.Scenes.SceneGacha.ToString())
        {
            return;
        }
        
        PlayFadeOut( true );
    }
    //===================================================================================
}
