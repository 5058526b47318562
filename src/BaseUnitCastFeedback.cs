/*
 * Base class for the presentation of an ability cast. PlayCastFeedback stores the caster, the unit
 * list, the ability controller and the camera in fields, then waits for the subclass's
 * PlayCastFeedbackCoroutine. The protected helpers read those fields, so they only work once that
 * call has set them. The helpers place an indicator icon above a unit, pass casting effects on to
 * the ability controller, and zoom the camera in or out after their configured delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseUnitCastFeedback : MonoBehaviour
{
    public float iconAppearDelay;
    public float zoomInDelay;
    public bool isZoomEnabled = true;
    public float playIdleDelay = 3;
    public float castingEffectAppearDelay = 0.5f;
    public float effectAppearDelay = 2;
    public float castEndDelay = 0.8f;
    public float zoomOutDelay = 1.6f;

    protected BaseCharacterUnit casterUnit;
    protected Camera focusCamera;
    protected AbilityController abilityController;

    protected List<UnitSlot> affectedSlots = new List<UnitSlot>();
    protected List<BaseCharacterUnit> affectedUnits = new List<BaseCharacterUnit>();
    protected List<BaseCharacterUnit> allUnits = new List<BaseCharacterUnit>();
    public IEnumerator PlayCastFeedback(BaseCharacterUnit casterUnit,
                                        List<BaseCharacterUnit> affectedUnits,
                                        AbilityController abilityController,
                                        Camera focusCamera)
    {
        this.focusCamera = focusCamera;
        this.casterUnit = casterUnit;
        // The list passed in is stored as allUnits; affectedUnits and affectedSlots keep their own
        // initial empty lists here.
        this.allUnits = affectedUnits;
        this.abilityController = abilityController;
        yield return StartCoroutine(PlayCastFeedbackCoroutine());
    }
    protected abstract IEnumerator PlayCastFeedbackCoroutine();

    protected void CreateCastingIcon(BaseCharacterUnit unit)
    {
        // A unit that is neither a player nor an opponent leaves the prefab name empty.
        string icon = string.Empty;
        if (unit is PlayerCharacterUnit)
        {
            icon = "AbilityIndicatorHero";
        }
        else if (unit is OpponentUnit)
        {
            icon = "AbilityIndicatorEnemy";
        }

        var indicator = Util.CreatePrefab(icon, null);
        // The icon is made to face the cast camera rather than any default camera.
        var aFC = indicator.GetComponent<AlwaysFaceCamera>();
        if (aFC != null)
        {
            aFC.forceCamera = focusCamera;
        }
        indicator.transform.localPosition = unit.transform.position;

        var abilityIndicator = indicator.GetComponent<AbilityIndicator>();
        if (abilityIndicator != null)
        {
            var abilities = unit.GetActiveAbilities();
            if (!abilities.IsNullOrEmpty())
            {
                // Only the first active ability's icon is shown, and the icon is left unset when
                // the unit has no active abilities.
                abilityIndicator.SetIcon(abilities[0].AbilityInfo.GetAbilitySrc());
            }
        }
    }

    protected void CreateCastingEffect(BaseCharacterUnit unit)
    {
        // Goes through the abilityController stored by PlayCastFeedback, so it needs that call to
        // have run first.
        abilityController.abilityFeedback.CreateCastingEffect(unit);
    }

    /// <summary>
    /// This helper and CameraFocusOut both need a CameraFocus component on focusCamera.
    /// </summary>
    protected IEnumerator CameraFocusIn(GameObject caster)
    {
        yield return new WaitForSeconds(zoomInDelay);
        focusCamera.GetComponent<CameraFocus>().ZoomIn(caster);
    }

    protected IEnumerator CameraFocusOut()
    {
        yield return new WaitForSeconds(zoomOutDelay);
        focusCamera.GetComponent<CameraFocus>().ZoomOut();
    }

}
