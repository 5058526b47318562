/*
 * Stages a cinematic special attack. The attacker, and up to one target per scene container, are
 * moved into a separate scene. A dedicated camera takes over behind a fade to black, an animation
 * plays, and then everything is put back. Either of two public PerformSpecialAttack overloads
 * picks the scene setting and fills affectedUnits, then hands off to the third overload, which
 * drives the whole sequence as a coroutine. Parents, rotations and camera enabled states are saved
 * into dictionaries shared by every call and restored after the closing fade, and ResetReferences
 * clears them last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpecialAttackSceneController : MonoBehaviour
{

    /// <summary>
    /// Signature for the two parameterless events, raised when the attacker starts its special
    /// animation and when the hit lands.
    /// </summary>
    public delegate void OnSpecialAttackHandler();
    
    [Header("Reference")]

    public List<Camera> allCameras;
    /// <summary>
    /// Looked up by GetSetting: the first pair whose type matches wins, and a type with no pair
    /// yields null.
    /// </summary>
    public List<SpecialAttackTypeSceneSettingPair> sceneSettings;
    /// <summary>
    /// Maps character source ids to an attack type in GetAttackType; a character listed in no entry
    /// gets MeleeAttack.
    /// </summary>
    public List<SpecialAttackTypeCharacters> attackTypeCharacters;
    public CameraFocus zoomCamera;
    /// <summary>
    /// Full-screen overlay whose alpha is tweened to 1 and back to 0 around both camera switches;
    /// the Image is enabled only while a fade runs or the screen holds black.
    /// </summary>
    public Image fadingSprite;
    public WavesController waveController;
    public TeamController teamController;
    public GameplayMatchMaker matchMaker;
    public GameplayUIController gameplayUIController;

    /// <summary>
    /// The attacker of the attack in progress; set by the public overloads, read by
    /// InitAffectedUnits, SaveUnitValues and ShowAbilityIndicator, and nulled by ResetReferences.
    /// </summary>
    private BaseCharacterUnit unit;

    /// <summary>
    /// True from the start of each fade to black until one frame into the following fade to clear,
    /// so it marks the stretch when the screen is darkening or dark.
    /// </summary>
    public bool specialAttackViewEnabled;

    [Header("Setting")]

    // start
    public float StartFadeBlackDuration = 1;
    public float StartFadeClearDuration = .3f;

    // end
    public float EndFadeBlackDuration = .3f;
    public float EndFadeClearDuration = .3f;

    // reference
    private Dictionary<Camera, bool> cameraEnableStates = new Dictionary<Camera, bool>();
    /// <summary>
    /// Parent transform of the attacker and each target before staging; RestoreUnitValues walks
    /// this map, so only units saved here are put back.
    /// </summary>
    private Dictionary<BaseCharacterUnit, Transform> originalContainers = new Dictionary<BaseCharacterUnit, Transform>();
    /// <summary>
    /// World rotations saved alongside the parents; the run-back also reads the attacker's entry
    /// after the restore to turn it back at the end.
    /// </summary>
    private Dictionary<BaseCharacterUnit, Quaternion> originalRotations = new Dictionary<BaseCharacterUnit, Quaternion>();
    /// <summary>
    /// Targets staged into the scene, where index i goes to sceneSetting.targetContainers[i].
    /// </summary>
    private List<BaseCharacterUnit> affectedUnits = new List<BaseCharacterUnit>();

    public event OnSpecialAttackHandler OnSpecialAttackStarted;
    public event OnSpecialAttackHandler OnSpecialAttackHit;

    /// <summary>
    /// Entry point for a unit's own special. The type comes from the unit's source id, targets come
    /// from the match maker around its locked slot, and the run-back starts at the locked slot plus
    /// runBackOffset, e.g. a slot at (2,0,5) with the default (0,0,1) gives (2,0,6).
    /// </summary>
    public IEnumerator PerformSpecialAttack(BaseCharacterUnit unit, Action onAttackHit, Action onAttackDone)
    {
        SpecialAttackType attackType = GetAttackType(unit);
        SpecialAttackSceneSetting sceneSetting = GetSetting(attackType);

        this.unit = unit;
        InitAffectedUnits(sceneSetting.targetContainers.Count);

        // Passing the active abilities makes the staging coroutine show the ability indicator; the
        // other overload passes null and shows none.
        List<AbilityGameplayTO> abilities = unit.GetActiveAbilities();
        Vector3 runbackStart = unit.LockedTargetSlot.transform.position + sceneSetting.runBackOffset;
        yield return StartCoroutine(PerformSpecialAttack(sceneSetting, abilities, unit, runbackStart, onAttackHit, onAttackDone));
    }

    /// <summary>
    /// Entry point for a caller that already chose the type, targets and run-back start; abilities
    /// go through as null, so no ability indicator appears.
    /// </summary>
    public IEnumerator PerformSpecialAttack(SpecialAttackType attackType, BaseCharacterUnit attacker, List<BaseCharacterUnit> targets, Vector3 runbackStart, Action onAttackHit, Action onAttackDone)
    {
        SpecialAttackSceneSetting sceneSetting = GetSetting(attackType);
        unit = attacker;
        // This keeps a copy of the caller's list, so ResetReferences clears only the copy
        // when the attack ends.
        affectedUnits = new List<BaseCharacterUnit>(targets);
        yield return StartCoroutine(PerformSpecialAttack(sceneSetting, null, attacker, runbackStart, onAttackHit, onAttackDone));
    }

    /// <summary>
    /// Runs the whole sequence: save state, fade to black on the zoom camera, stage the units, play
    /// a random clip on the scene camera while fading in, wait out the clip, fade to black, restore
    /// cameras and units, then run back or idle before onAttackDone.
    /// </summary>
    public IEnumerator PerformSpecialAttack(SpecialAttackSceneSetting sceneSetting, List<AbilityGameplayTO> abilities, BaseCharacterUnit unit, Vector3 runbackStart, Action onAttackHit, Action onAttackDone)
    {
        // Both saves must come before any reparenting or camera switch, or the restore steps would
        // put back the staged values instead of the battlefield ones.
        SaveUnitValues();
        SaveAllCameraEnableState();

        gameplayUIController.DisablePauseButton();

        // Only the zoom camera renders during the opening fade; if it is not in allCameras yet,
        // UseOneCamera records its current state and adds it to the list for good.
        UseOneCamera(zoomCamera.focusCamera);
        zoomCamera.ZoomIn(unit.gameObject);

        yield return StartCoroutine(FadeToBlack(StartFadeBlackDuration));

        // Every element effect is switched off before the attacker's own are switched on, so
        // effects left active by an earlier attack of another element are hidden.
        DisableElementEffects(sceneSetting);
        EnableCurrentElementEffects(sceneSetting, unit);

        // worldPositionStays is true, but the local position and rotation are zeroed right after,
        // so the unit lands exactly on the container's origin.
        unit.transform.SetParent(sceneSetting.attackerContainer, true);
        unit.transform.localPosition = Vector3.zero;
        unit.transform.localRotation = Quaternion.identity;

        // Targets are placed by index, so affectedUnits must hold no more units than
        // targetContainers has entries.
        for (int i = 0; i < affectedUnits.Count; i++)
        {
            var targetUnit = affectedUnits[i];
            var container = sceneSetting.targetContainers[i];
            targetUnit.transform.SetParent(container, true);
            targetUnit.transform.localPosition = Vector3.zero;
            targetUnit.transform.localRotation = Quaternion.identity;
        }

        // Picks an index into specialAttackAnimations; the chosen clip's name is used as the
        // Animator state name on layer 0, started at normalized time 0.
        int randomNumber = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, sceneSetting.specialAttackAnimations.Count);
        var anim = sceneSetting.specialAttackAnimations[randomNumber];
        sceneSetting.sceneAnimator.Play(anim.name, 0, 0);
        // Hack to have multiple layer animation
        yield return null;
        ChangeToSpecialAttackCamera(sceneSetting);

        // Not awaited, so the fade-in runs alongside the indicator and the start delay.
        StartCoroutine(FadeToClear(StartFadeClearDuration));

        if (abilities != null)
        {
            string abilityIconSrc = abilities.First().AbilityInfo.GetAbilitySrc();
            var abilityIcon = SpriteManager.Instance.GetImage(abilityIconSrc);
            StartCoroutine(ShowAbilityIndicator(sceneSetting, abilityIcon));
        }

        // With the defaults, the attacker starts its animation 0.3s after the fade-in begins and
        // the hit fires 2.5s after that. The closing fade starts 3s after the animation starts, so
        // the hit shows on screen only while getHitDelay is below animationLength.
        yield return new WaitForSeconds(sceneSetting.startDelay);

        unit.animationController.PlaySpecialAttack();

        // Started without waiting, so the hit timer counts in parallel with animationLength.
        StartCoroutine(PlayDelayedGetHit(sceneSetting.getHitDelay, onAttackHit));

        if (OnSpecialAttackStarted != null)
            OnSpecialAttackStarted();

        yield return new WaitForSeconds(sceneSetting.animationLength);

        yield return StartCoroutine(FadeToBlack(EndFadeBlackDuration));

        gameplayUIController.EnablePauseButton();

        RestoreAllCameraEnableState();

        zoomCamera.ResetPosition();

        // Units return to their parents while the screen is black, so the jump back to the
        // battlefield is hidden by the second fade.
        RestoreUnitValues();
        StartCoroutine(FadeToClear(EndFadeClearDuration));

        // runbackTarget is the attacker's restored world position: the unit is moved to
        // runbackStart, turned to face its home spot, and tweened there over runningDuration.
        if (sceneSetting.runBack)
        {
            var originalRotation = originalRotations[unit];
            Vector3 runbackTarget = unit.transform.position;

            unit.transform.position = runbackStart;
            unit.transform.LookAt(runbackTarget, Vector3.up);

            unit.animationController.PlayRun();
            DOTween.To(() => unit.transform.position, (Vector3 newPos) =>
                    unit.transform.position = newPos, runbackTarget, sceneSetting.runningDuration);
            // With the defaults it runs for 0.8s, then switches to idle and turns back to its
            // saved rotation over the last 0.2s; onAttackDone fires as soon as the turn starts,
            // while both tweens are still finishing.
            yield return new WaitForSeconds(sceneSetting.runningDuration - sceneSetting.rotateDuration);

            unit.animationController.PlayIdle();
            DOTween.To(() => unit.transform.rotation, (Quaternion newRot) =>
                    unit.transform.rotation = newRot, originalRotation.eulerAngles, sceneSetting.rotateDuration);
        }
        else
        {
            unit.animationController.PlayIdle();
            // Without a run-back, the attacker idles at its restored spot for delayAfterAttackHit
            // before onAttackDone.
            yield return new WaitForSeconds(sceneSetting.delayAfterAttackHit);
        }

        if (onAttackDone != null)
            onAttackDone();
        // Clears the shared maps, the attacker and the targets; originalRotations stays filled
        // until the next SaveUnitValues clears it.
        ResetReferences();
    }

    /// <summary>
    /// Switches off every effect object listed under every element in the setting.
    /// </summary>
    private void DisableElementEffects(SpecialAttackSceneSetting sceneSettings)
    {
        foreach (ElementEffectPair pair in sceneSettings.elementEffects)
        {

            foreach (GameObject effectPrefab in pair.effects)
            {
                effectPrefab.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns on the effects of every pair whose element equals the attacker's; if several pairs
    /// share that element, all of them are enabled.
    /// </summary>
    private void EnableCurrentElementEffects(SpecialAttackSceneSetting sceneSettings, BaseCharacterUnit unit)
    {
        foreach (ElementEffectPair pair in sceneSettings.elementEffects)
        {
            if (unit.Element == pair.element)
            {
                foreach (GameObject effectPrefab in pair.effects)
                {
                    effectPrefab.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the type of the first entry whose characterIds contains the unit's source id; a null
    /// list, null entries or a null unit fall back to MeleeAttack.
    /// </summary>
    private SpecialAttackType GetAttackType(BaseCharacterUnit unit)
    {
        SpecialAttackType attackType = SpecialAttackType.MeleeAttack;
        if (attackTypeCharacters == null || unit == null)
        {
            return attackType;
        }

        foreach (SpecialAttackTypeCharacters attackTypeAndCharacters in attackTypeCharacters)
        {
            if (attackTypeAndCharacters == null || attackTypeAndCharacters.characterIds == null)
                continue;

            if (attackTypeAndCharacters.characterIds.Contains(unit.GetSrc()))
            {
                attackType = attackTypeAndCharacters.type;
                break;
            }
        }
        return attackType;
    }

    /// <summary>
    /// Waits a frame, then sets the icon from the attacker's first active ability, shows the
    /// indicator after abilityIndicatorDelay and hides it after abilityIndicatorDuration; a missing
    /// setting or indicator ends it at once.
    /// </summary>
    private IEnumerator ShowAbilityIndicator(SpecialAttackSceneSetting sceneSetting, Sprite sprite)
    {
        yield return null;
        if (sceneSetting == null || sceneSetting.abilityIndicator == null)
            yield break;
        AbilityIndicator indicator = sceneSetting.abilityIndicator;
        indicator.SetIcon(unit.GetActiveAbilities()[0].AbilityInfo.GetAbilitySrc());
        yield return new WaitForSeconds(sceneSetting.abilityIndicatorDelay);
        indicator.gameObject.SetActive(true);
        yield return new WaitForSeconds(sceneSetting.abilityIndicatorDuration);
        indicator.gameObject.SetActive(false);
    }

    /// <summary>
    /// After the delay it raises OnSpecialAttackHit, then either calls the caller's hit action or,
    /// when none was given, plays the get-hit animation on every staged target.
    /// </summary>
    private IEnumerator PlayDelayedGetHit(float delay, Action onAttackHit)
    {
        yield return new WaitForSeconds(delay);

        if (OnSpecialAttackHit != null)
            OnSpecialAttackHit();
        
        if (onAttackHit != null)
        {
            onAttackHit();
        }
        else
        {
            foreach (var targetUnit in affectedUnits)
            {
                targetUnit.animationController.PlayGetHit();
            }
        }
    }

    private void ResetReferences()
    {
        cameraEnableStates.Clear();
        originalContainers.Clear();

        unit = null;
        affectedUnits.Clear();
    }

    /// <summary>
    /// Fills affectedUnits from the slots around the attacker's locked target. Empty slots,
    /// contents that are not BaseCharacterUnit, and duplicates are skipped, and the fill stops at
    /// the container count; e.g. two containers and slots holding A, A, B, C keep A and B.
    /// </summary>
    private void InitAffectedUnits(int targetContainersCount)
    {
        affectedUnits.Clear();
        List<UnitSlot> slots = matchMaker.GetAffectedSlots(unit, unit.LockedTargetSlot, false);
        foreach (var slot in slots)
        {
            if (slot.ContentUnit == null)
                continue;
            var baseUnit = slot.ContentUnit as BaseCharacterUnit;
            if (baseUnit != null && !affectedUnits.Contains(baseUnit))
            {
                affectedUnits.Add(baseUnit);
            }
            if (affectedUnits.Count >= targetContainersCount)
                break;
        }
    }

    /// <summary>
    /// Records the parent and world rotation of the attacker and every target; the maps are cleared
    /// first, so only this attack's units are restored.
    /// </summary>
    private void SaveUnitValues()
    {
        originalContainers.Clear();
        originalContainers.Add(unit, unit.transform.parent);

        originalRotations.Clear();
        originalRotations.Add(unit, unit.transform.rotation);

        foreach (var targetUnit in affectedUnits)
        {
            originalContainers.Add(targetUnit, targetUnit.transform.parent);
            originalRotations.Add(targetUnit, targetUnit.transform.rotation);
        }
    }

    /// <summary>
    /// Reparents each saved unit with its world position kept, then snaps it to the parent's origin
    /// and restores the saved world rotation.
    /// </summary>
    private void RestoreUnitValues()
    {
        foreach (var originalContainer in originalContainers)
        {
            originalContainer.Key.transform.SetParent(originalContainer.Value, true);
            originalContainer.Key.transform.localPosition = Vector3.zero;
            originalContainer.Key.transform.rotation = originalRotations[originalContainer.Key];
        }
    }

    /// <summary>
    /// Enables the overlay and tweens its alpha to 1; the coroutine lasts the fade's duration so
    /// callers can yield on it.
    /// </summary>
    private IEnumerator FadeToBlack(float duration)
    {

        specialAttackViewEnabled = true;

        fadingSprite.enabled = true;
        DOTween.ToAlpha(() => fadingSprite.color, newColor => fadingSprite.color = newColor, 1, duration);

        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Waits one frame before clearing the flag and fading, and disables the overlay only after the
    /// tween's duration has passed.
    /// </summary>
    private IEnumerator FadeToClear(float duration)
    {
        yield return null;

        specialAttackViewEnabled = false;

        DOTween.ToAlpha(() => fadingSprite.color, newColor => fadingSprite.color = newColor, 0, duration);

        yield return new WaitForSeconds(duration);

        fadingSprite.enabled = false;
    }

    private SpecialAttackSceneSetting GetSetting(SpecialAttackType attackType)
    {
        SpecialAttackTypeSceneSettingPair foundPair = sceneSettings.Find(delegate (SpecialAttackTypeSceneSettingPair pair)
           {
               return pair.type == attackType;
           });
        if (foundPair != null)
        {
            return foundPair.sceneSetting;
        }

        return null;
    }

    private void ChangeToSpecialAttackCamera(SpecialAttackSceneSetting sceneSetting)
    {
        if (sceneSetting != null)
            UseOneCamera(sceneSetting.camera);
    }

    /// <summary>
    /// Enables only the given camera among allCameras. A camera not yet listed has its current
    /// state recorded in cameraEnableStates before being added, so the restore also returns it to
    /// that state.
    /// </summary>
    private void UseOneCamera(Camera camera)
    {
        if (!allCameras.Contains(camera))
        {
            cameraEnableStates[camera] = camera.enabled;
            allCameras.Add(camera);
        }
        foreach (var cam in allCameras)
            cam.enabled = cam == camera;
    }

    /// <summary>
    /// Snapshots the enabled flag of every listed camera; it runs before any switch, so the restore
    /// brings back the battlefield view.
    /// </summary>
    private void SaveAllCameraEnableState()
    {
        cameraEnableStates.Clear();
        foreach (var cam in allCameras)
        {
            cameraEnableStates.Add(cam, cam.enabled);
        }
    }

    private void RestoreAllCameraEnableState()
    {
        foreach (var state in cameraEnableStates)
        {
            state.Key.enabled = state.Value;
        }
    }
}

[Serializable]
public class SpecialAttackTypeSceneSettingPair
{
    public SpecialAttackType type;
    public SpecialAttackSceneSetting sceneSetting;
}

[Serializable]
public class SpecialAttackTypeCharacters
{
    public SpecialAttackType type;
    public List<string> characterIds;
}

/// <summary>
/// Per-type scene: its camera, animator and containers stage the attack, and its timings drive the
/// waits in the staging coroutine.
/// </summary>
public class SpecialAttackSceneSetting : MonoBehaviour
{
    public Camera camera;
    public Animator sceneAnimator;
    public Transform attackerContainer;
    /// <summary>
    /// One container per target; the count also caps how many targets the first entry point picks.
    /// </summary>
    public List<Transform> targetContainers;
    /// <summary>
    /// When true, the attacker runs back from runbackStart after the scene; otherwise it idles for
    /// delayAfterAttackHit.
    /// </summary>
    public bool runBack;

    public AbilityIndicator abilityIndicator;
    public ElementEffectPair[] elementEffects;
    public List<AnimationClip> specialAttackAnimations;

    // play attack animation
    public float animationLength = 3;
    public float startDelay = 0.3f;

    public float runningDuration = 1;

    // get hurt time: this should be the hit time of the special attack
    public float getHitDelay = 2.5f;

    //duration of rotation on runback
    public float rotateDuration = 0.2f;

    public float delayAfterAttackHit = 0.5f;

    /// <summary>
    /// Added to the locked target slot's position to get the point where the run-back starts.
    /// </summary>
    public Vector3 runBackOffset = new Vector3(0, 0, 1);

    public float abilityIndicatorDelay = 0.3f;
    public float abilityIndicatorDuration = 1f;
}

[Serializable]
public class ElementEffectPair
{
    /// <summary>
    /// Effects listed here are shown only when the attacker's element equals this element.
    /// </summary>
    public ElementalTypes element;
    public List<GameObject> effects;
}
