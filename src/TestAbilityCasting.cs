/*
 * Plays a timed ability cast for a demo scene. startAction disables the button and starts
 * PlayCast. PlayCast waits, switches from the main camera to the focus camera and plays the
 * caster's cast state. It then spawns the casting effect, shows the icon and spawns one effect per
 * affected unit. Finally EndCast restores the button and cameras. Side coroutines run in parallel
 * on their own delays: the optional zoom, the return to idle and the icon hiding. With the
 * defaults, EndCast runs at 4.0s and idle starts at 4.2s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestAbilityCasting : MonoBehaviour
{
    [Header("Cameras")]
    public Camera mainCamera;
    public Camera focusCamera;

    [Header("Units")]
    public UnitAnimationController caster;

    [Header("Effects")]
    public GameObject abilityIcon;
    public Vector3 abilityIconPosition;
    public GameObject abilityEffect;
    public GameObject castingEffect;
    public Sprite abilityIconImage;
    public Sprite emptySprite;

    [Header("ActionButton")]
    public Button actionButton;

    [Header("Zoom")]
    public bool enableZoom = false;

    /// <summary>
    /// Looked up from the main camera in Start, while the zoom coroutines fetch CameraFocus from
    /// focusCamera.
    /// </summary>
    private CameraFocus cameraFocus;

    [Header("Timing")]
    public float actionStartDelay = 0.5f;   // delay before casting starts
    public float castingEffectAppearDelay = 0.5f;
    public float playIdleDelay = 3.7f;
    public float iconAppearDelay = 1.5f;
    public float iconDestroyDelay = 2.0f;
    public float abilityEffectAppearDelay = 0.7f;   //  Skill effect appears this long after the icon
    public float castEndDelay = 0.8f;   // delay after the casting is done ( some skill animations have more time afterwards, others do not)
    public float zoomInDelay = 0.5f;
    public float zoomOutDelay = 1.0f;

    [Header("Affected Units")]
    public List<GameObject> affectedUnits = new List<GameObject>();

    void Start()
    {
        this.cameraFocus = mainCamera.GetComponent<CameraFocus>();
    }

    #region "Actions"

    public void startAction()
    {
        // Disabled here and re-enabled only in EndCast, so a second cast cannot start while one is
        // playing.
        this.actionButton.interactable = false;

        StartCoroutine(PlayCast());
    }

    IEnumerator PlayCast()
    {
        yield return new WaitForSeconds(this.actionStartDelay);

        // Both zoom coroutines start at the same moment, so zoomOutDelay is counted from here and
        // not from the end of the zoom-in. With the defaults, ZoomIn fires at 1.0s and ZoomOut at
        // 1.5s.
        if (this.enableZoom)
        {
            StartCoroutine(CameraFocusIn(this.caster.gameObject));
            StartCoroutine(CameraFocusOut());
        }

        this.mainCamera.enabled = false;
        this.focusCamera.enabled = true;

        // Runs independently of this sequence, so the idle state starts playIdleDelay after this
        // point whatever the remaining waits add up to.
        StartCoroutine(PlayIdle());

        //  start casting
        this.caster.PlayState(UnitAnimationStates.Cast, false);

        //  play casting effect
        yield return new WaitForSeconds(castingEffectAppearDelay);

        GameObject castEffect = Instantiate(
            this.castingEffect,
            Util.GetDefaultSpawnPosition(),
            Quaternion.identity
            ) as GameObject;

        // The spawned object has no parent, so setting localPosition places it at the caster's
        // world position.
        castEffect.transform.localPosition = this.caster.transform.position;

        //  delete effect after duration
        SelfDestroy destroy = castEffect.AddComponent<SelfDestroy>();
        destroy.destroyDelay = 5f;

        //  create ability icon
        yield return new WaitForSeconds(iconAppearDelay);

        // Icon appears 0.5 + 0.5 + 1.5 = 2.5s after startAction with the defaults. It is hidden
        // iconDestroyDelay later, at 4.5s.
        CreateCastingIcon(this.caster);

        //  set skill effect on all affected units
        yield return new WaitForSeconds(abilityEffectAppearDelay);

        // spawn skill effect for each unit location
        foreach (GameObject unit in this.affectedUnits)
        {
            GameObject effect = Instantiate(
                    this.abilityEffect,
                    Util.GetDefaultSpawnPosition(),
                    Quaternion.identity
                    ) as GameObject;

            effect.transform.localPosition = unit.transform.position;

            //  delete effect after duration
            destroy = effect.AddComponent<SelfDestroy>();
            destroy.destroyDelay = 5f;
        }

        yield return new WaitForSeconds(castEndDelay); //  wait after the cast ends

        // With the defaults, this runs at 0.5 + 0.5 + 1.5 + 0.7 + 0.8 = 4.0s.
        EndCast();
        
        yield return null;
    }

    IEnumerator CameraFocusIn(GameObject caster)
    {
        yield return new WaitForSeconds(zoomInDelay);

        this.focusCamera.GetComponent<CameraFocus>().ZoomIn(caster);
    }

    IEnumerator CameraFocusOut()
    {
        yield return new WaitForSeconds(zoomOutDelay);

        this.focusCamera.GetComponent<CameraFocus>().ZoomOut();
    }
    
    void EndCast()
    {
        this.actionButton.interactable = true;
        this.mainCamera.enabled = true;
        this.focusCamera.enabled = false;
    }

    #endregion

    IEnumerator PlayIdle()
    {
        yield return new WaitForSeconds(playIdleDelay);

        this.caster.PlayState(UnitAnimationStates.Idle, false);
    }

    #region "Casting Icon"

    /// <summary>
    /// Reuses the one icon object from the scene instead of spawning a new one. It moves the icon
    /// to the unit and offsets its sprite by abilityIconPosition. When abilityIconImage is null,
    /// the sprite is left as it was.
    /// </summary>
    protected void CreateCastingIcon(UnitAnimationController unit)
    {
        AbilityIndicator indicator = this.abilityIcon.GetComponent <AbilityIndicator>();

        //  move the ability icon to the unit
        indicator.transform.position = unit.transform.position; //  position yet to be adjusted
        indicator.spriteRenderer.gameObject.transform.localPosition = this.abilityIconPosition;

        if (indicator != null && this.abilityIconImage != null)
        {
            indicator.spriteRenderer.sprite = this.abilityIconImage;
        }

        StartCoroutine(
            HideIcon(indicator)
        );
    }

    /// <summary>
    /// Hides the icon by swapping in emptySprite, leaving the icon object in place for the next
    /// cast.
    /// </summary>
    IEnumerator HideIcon(AbilityIndicator abilityIndicator)
    {
        yield return new WaitForSeconds(this.iconDestroyDelay);

        abilityIndicator.spriteRenderer.sprite = emptySprite;
    }

    #endregion

}
