/*
 * Plays an item-evolution cutscene over a 3D environment controller. SetupScene stores the item
 * and its next evolution, takes the star count from the evolved item, and resets the UI to an
 * opaque black cover, a clear white flash and empty stars. PlayScene then lowers background music,
 * starts the base ambient, fades the black out and schedules the white flash in and out. The model
 * swaps at full white, and the evolved item, stars, message and hide button are revealed at the
 * end of the fade-out. Every timing is a delay counted from the PlayScene call. Hide destroys the
 * object, and OnDestroy restores music volume and removes the environment.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class EvolveItemSceneController<ItemClass>: MonoBehaviour where ItemClass : PlayerItemRO
{
    [Header("Ambient")]
    public float backgroundMusicVolumeScale = 0.25f;
    public float ambientVolumeScale = 1f;

    [Header("Black Fade")]
    public Image blackFade;
    public float blackFadeOutDuration;

    [Header("White Fade")]
    public Image whiteFade;
    public float whiteFadeInDelay;
    public float whiteFadeInDuration;
    public float whiteFadeOutDelay;
    public float whiteFadeOutDuration;

    [Header("Particle Delay")]
    public float delayBeforeFadingWhiteParticle;
    public float delayBeforeShowEvolveItemParticle;

	[Header("Item Information")]
    public Text itemNameText;
	public StarController[] stars;

    [Header("Controls")]
    public Button hideButton;

    [Header("Effect")]
    public GameObject evolveMessage;
    public float evolveMessageScaleSize;
    public float evolveMessageScaleDuration;
    public Ease evolveMessageScaleEase;

    [Header("Events")]
    public UnityEvent OnShowBaseItem;
	public UnityEvent OnShowEvolveItem;
	public UnityEvent OnHide;

    public AudioSource ambientAudioSource;
    public AudioClip showBaseItemAmbientClip;
    public float showBaseItemAmbientFadeInDuration;
    public float showBaseItemAmbientFadeOutDuration;
    public AudioClip showEvolveItemAmbientClip;
    public float showEvolveItemAmbientFadeInDuration;
    public float showEvolveItemAmbientFadeOutDuration;

    public AudioClip showEvolveStarsClip;

    [Header("For Test")]
    public int characterStars = 0;

    protected EvolveItemEnvironmentController<ItemClass> environment;
    protected ItemClass targetItem;
    protected ItemClass evolveItem;
	protected float tempBGVolume;
	private bool bgVolumeLowered;

    protected Tween ambientTweener;

    #region Lifecycle
    [ContextMenu("Play Evolve Scene")]
    private void PlayEvolveScene()
    {
        SetupScene(targetItem);
        PlayScene();
    }

    public virtual void SetupScene(ItemClass targetItem)
    {
        this.targetItem = targetItem;
        
        object evolveData = targetItem.GetNextEvolution();

        // GetNextEvolution must return an ItemClass instance, because the next line reads the
        // evolved item's stars.
        this.evolveItem = evolveData as ItemClass;

        // Overwrites the inspector test value; PlayEvolveStars fills exactly this many stars.
        characterStars = evolveItem.itemInfo.stars;

        ResetUI();
    }

    public void ResetUI()
    {
        evolveMessage.SetActive(false);

        if (hideButton != null)
        {
            hideButton.gameObject.SetActive(false);

            // Removed first so Hide is registered only once however often ResetUI runs.
            hideButton.onClick.RemoveListener(Hide);
            hideButton.onClick.AddListener(Hide);
        }

        if (blackFade != null)
        {
            blackFade.gameObject.SetActive(true);
            // Only alpha changes, so the inspector tint is kept; the scene starts fully covered,
            // and PlayScene fades this to 0.
            blackFade.color = new Color(blackFade.color.r, blackFade.color.g, blackFade.color.b, 1f);
        }
            
        if (whiteFade != null)
        {
            whiteFade.gameObject.SetActive(true);
            // The white flash starts clear so PlayScene can fade it to 1 and back.
            whiteFade.color = new Color(whiteFade.color.r, whiteFade.color.g, whiteFade.color.b, 0f);
        }

        // Every star slot is emptied so a replay never starts with stars already filled.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].HideFilledStar();
        }
    }

    public void PlayScene()
    {
        // Keeps the original volume for OnDestroy; for example 0.8 becomes 0.8 * 0.25 = 0.2 during
        // the scene.
        tempBGVolume = SoundManager.Instance.BgVolume;
		SoundManager.Instance.BgVolume = tempBGVolume * backgroundMusicVolumeScale;
		// OnDestroy restores volume only when this is set, so a controller that never played
		// leaves the music alone.
		bgVolumeLowered = true;

        PlayShowBaseItemAmbient();

        if (blackFade != null)
        {
            DOTween.ToAlpha(
                () => blackFade.color, 
                x => blackFade.color = x, 
                0f, 
                blackFadeOutDuration
            );
        }

        ShowBaseItem();

        // The particle waits for the black fade to end plus its own delay.
        environment.PlayFadingWhiteParticle(blackFadeOutDuration + delayBeforeFadingWhiteParticle);

        if (whiteFade != null)
        {
            // Swapping the model on completion hides the change behind a fully white screen. For
            // example, with black 1s, white delay 0.5s and fade-in 0.3s, the swap happens at 1.8s.
            DOTween.ToAlpha(
                () => whiteFade.color, 
                x => whiteFade.color = x, 
                1f, 
                whiteFadeInDuration
            )
            .SetDelay(blackFadeOutDuration + whiteFadeInDelay)
            .OnComplete(() => ChangeToEvolveItemModel());

            // The delay sums every earlier stage so this fade starts only after the fade-in has
            // finished; adding fade-out delay 0.2s to the example gives a start at 2.0s. If
            // whiteFade is null, neither the model swap nor ShowEvolveItem runs, because they are
            // reached only from these callbacks.
            DOTween.ToAlpha(
                () => whiteFade.color, 
                x => whiteFade.color = x, 
                0f, 
                whiteFadeOutDuration
            )
            .SetDelay(blackFadeOutDuration + whiteFadeInDelay + whiteFadeInDuration + whiteFadeOutDelay)
            .OnComplete(() => ShowEvolveItem());
        }
    }

	/// <summary>
	/// Registered on hideButton by ResetUI; OnHide listeners run first, and destruction then
	/// triggers OnDestroy's cleanup.
	/// </summary>
	public void Hide()
	{
		OnHide.Invoke();
		Destroy(gameObject);
	}

    /// <summary>
    /// Only the first characterStars slots stay active and are filled. For example, 3 stars out of
    /// 5 slots keeps indices 0 to 2 and hides 3 and 4.
    /// </summary>
    private void PlayEvolveStars()
    {
        SoundManager.Instance.PlayFx(showEvolveStarsClip);

        List<StarController> filledStars = new List<StarController>();

        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].HideFilledStar();
            bool star = i < characterStars;
            stars[i].gameObject.SetActive(star);
            if (star)
            {
                filledStars.Add(stars[i]);
            }
        }

        StartCoroutine(AnimateStars(filledStars));
    }

    /// <summary>
    /// Waits one frame after activation, then shows the stars 0.2s apart, so three stars take 0.4s
    /// from first to last.
    /// </summary>
    System.Collections.IEnumerator AnimateStars(List<StarController> filledStars)
    {
        yield return null;
        for (int i = 0; i < filledStars.Count; ++i)
        {
            filledStars[i].ShowStars();
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }

	/// <summary>
	/// The environment is destroyed along with this controller, so it does not outlive the
	/// cutscene.
	/// </summary>
	void OnDestroy()
	{
		// Restores the music volume only if PlayScene lowered it.
		if (bgVolumeLowered)
		{
			SoundManager.Instance.BgVolume = tempBGVolume;
		}
        if (environment != null)
        {
            Destroy(environment.gameObject);
        }
	}

    /// <summary>
    /// Runs at full white, and also switches the ambient to the evolved clip.
    /// </summary>
    private void ChangeToEvolveItemModel()
    {
        environment.ChangeToEvolveItemModel(delayBeforeShowEvolveItemParticle);
        
        PlayShowEvolveItemAmbient();
    }

    private void PlayEvolveText()
    {
        // Starting from zero scale makes the message grow in, up to the uniform scale
        // evolveMessageScaleSize.
        evolveMessage.transform.localScale = Vector3.zero;
        evolveMessage.SetActive(true);
        evolveMessage.transform.DOScale(evolveMessageScaleSize, evolveMessageScaleDuration)
            .SetEase(evolveMessageScaleEase);
    }

    private void ShowBaseItem()
    {
        OnShowBaseItem.Invoke();
        environment.OnShowBaseItem.Invoke();
        environment.PlayShowBaseItemParticle();
    }

    /// <summary>
    /// Runs when the white fade-out completes, so the evolved model is already in place when stars,
    /// text and the hide button appear.
    /// </summary>
    private void ShowEvolveItem()
    {
        OnShowEvolveItem.Invoke();

        environment.OnShowEvolveItem.Invoke();

        PlayEvolveStars();

        PlayEvolveText();

        if (hideButton != null)
        {
            hideButton.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Ambient
    /// <summary>
    /// Does nothing when effects are muted or no source is set. Killing the previous tween stops
    /// two fades from fighting over the volume, and the clip restarts from silence up to FxVolume *
    /// ambientVolumeScale.
    /// </summary>
    private void PlayShowBaseItemAmbient()
    {
        if (!SoundManager.Instance.IsFxMuted && ambientAudioSource != null)
        {
            if (ambientTweener != null)
            {
                ambientTweener.Kill();
            }

            ambientAudioSource.clip = showBaseItemAmbientClip;
            ambientAudioSource.volume = 0f;
            ambientAudioSource.Stop();
            ambientAudioSource.Play();

            ambientTweener = ambientAudioSource.DOFade(
                SoundManager.Instance.FxVolume * ambientVolumeScale,
                showBaseItemAmbientFadeInDuration
            );
        }
    }

    /// <summary>
    /// Fades out the base clip over the base fade-out duration, then starts the evolved clip from
    /// silence and fades it in. Its fade-out is delayed by clip length minus fade-out duration, so
    /// a 6s clip with a 1.5s fade starts fading at 4.5s, alongside the fade-in's start. Only that
    /// last tween is kept in ambientTweener for a later Kill.
    /// </summary>
    private void PlayShowEvolveItemAmbient()
    {
        if (!SoundManager.Instance.IsFxMuted && ambientAudioSource != null)
        {
            if (ambientTweener != null)
            {
                ambientTweener.Kill();
            }

            ambientTweener = ambientAudioSource.DOFade(0f, showBaseItemAmbientFadeOutDuration)
                .OnComplete(() =>
                {
                    ambientAudioSource.clip = showEvolveItemAmbientClip;
                    ambientAudioSource.volume = 0f;
                    ambientAudioSource.Stop();
                    ambientAudioSource.Play();
                    ambientAudioSource.DOFade(
                        SoundManager.Instance.FxVolume * ambientVolumeScale, 
                        showEvolveItemAmbientFadeInDuration
                    );

                    ambientTweener = ambientAudioSource.DOFade(0f, showEvolveItemAmbientFadeOutDuration)
                        .SetDelay(showEvolveItemAmbientClip.length - showEvolveItemAmbientFadeOutDuration);
                });
        }
    }
    #endregion
}
