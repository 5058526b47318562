/*
 * Plays a melee attack. The unit turns toward its locked target slot, then dashes there, or jumps
 * there for a sky dive. It plays the attack animation with a delayed slash effect, then runs back
 * and turns to its original facing. UpdatePositionVariables must run first, because it fills the
 * start, target and rotation fields that this routine and subclasses read. The action event is
 * raised once the attack delay has passed, and the end event once the unit is back. Slash effects
 * are created through InitSlash, at runtime or from the editor menu entries.
 */
using System.Collections;
using UnityEngine;

public class UnitAttackFeedback : BaseUnitFeedback 
{
    [Header("Slash effect")]
    private GameObject slashFx;
    private ParticlesPlayer slashFxComponent;

    [Header("Attack params")] 
    public float rotateDuration = 0.2f;
    public float beforeMoveDelay = 0f;
    public float moveToTargetDuration = 0.3f;
    public float jumpToTargetMagnitude = 2f;
    public float projectileTargetPositionOffset = 0f;
    public float AttackDelay = 0.1f;
    public float afterAttackDelay = 0.1f;
    public float moveBackDuration = 0.3f;

    /// <summary>
    /// Subtracted from the target for player units and added for all others, so each side stops in
    /// front of its target instead of on it.
    /// </summary>
    public Vector3 offset = new Vector3(0, 0, 1);
    
	protected Vector3 startPosition;
    protected Vector3 targetPosition;
    protected Vector3 skyDivePosition;
    protected Quaternion originalRotation;
    protected Quaternion targetRotation;
    protected Quaternion targetRotationInverse;

    public enum SlashDirection
    {
        LeftToRight,
        RightToLeft
    }

    public void InitSlash(GameObject slashFxPrefab, GameObject parent)
    {
        // The prefab is only taken when slashFx is null, so the first one passed in stays until it
        // is cleared.
        if (slashFx == null)
        {
            slashFx = slashFxPrefab;
        }

        // Each call creates a new effect, parented to the given object with its rotation and unit
        // scale; only the latest instance is kept in slashFxComponent.
        GameObject effect = Instantiate(slashFx, transform.localPosition, Quaternion.identity) as GameObject;
        effect.transform.parent = parent.transform;
        effect.transform.eulerAngles = parent.transform.eulerAngles;
        effect.transform.localScale = Vector3.one;
        slashFxComponent = effect.GetComponent<ParticlesPlayer>();
    }

    private void ShowSlashEffect()
    {
        // No slash is shown during bot play, or before InitSlash has set up an effect.
        if (TestGameplay.IsBotPlay)
            return;

        if (slashFx == null || slashFxComponent == null)
        {
            return;
        }

        slashFxComponent.Play(gameObject.transform);
    }

    protected override IEnumerator FeedbackRoutineBody()
    {
        UpdatePositionVariables();
        // The turn is not awaited, so it runs at the same time as the move.
        StartCoroutine(DoLerpRotate(targetRotation, rotateDuration));

        if (isSkyDive)
        {
            // A sky dive jumps twice as high; on landing it spawns the smash effect at the target
            // and shakes the camera.
            yield return StartCoroutine(JumpToPosition(startPosition, targetPosition, beforeMoveDelay, moveToTargetDuration, 2 * jumpToTargetMagnitude, isSlowMotion));
            GameObject FxSmash = Instantiate(Singleton<PrefabManager>.Instance.GetPrefabReferenceByName("FxMinotaurSmash"));
            FxSmash.transform.localPosition = targetPosition;
            CameraShake.action.EnableShake(0.025f);
        }
        else
        {
            yield return StartCoroutine(DashToPosition(startPosition, targetPosition, beforeMoveDelay, moveToTargetDuration));
        }

        yield return StartCoroutine(PlayAttackAnimation());
        RaiseOnFeedbackAction();
            
        yield return new WaitForSeconds(afterAttackDelay);
            
        StartCoroutine(DoLerpRotate(targetRotationInverse, rotateDuration));
        unitCharacter.animationController.PlayRun();
        // The return uses no delay and moveBackDuration, with the unit facing away from the target
        // and playing its run animation.
        yield return StartCoroutine(DashToPosition(targetPosition, startPosition, 0f, moveBackDuration, isWayBack: true));
            
        unitCharacter.animationController.PlayIdle();
        yield return StartCoroutine(DoLerpRotate(originalRotation, rotateDuration));
            
        RaiseOnFeedbackEnd();
    }

    protected void UpdatePositionVariables(bool projectile = false)
    {
        // With no unit or no locked target slot, the fields keep their earlier values and the
        // routine goes on using them.
        if (unitCharacter == null || unitCharacter.LockedTargetSlot == null)
        {
            ConsoleLog.LogWarning("[UnitAttackFeedback] missing unitCharacter or LockedTargetSlot");
            return;
        }

        startPosition = unitCharacter.transform.position;
        targetPosition = unitCharacter.LockedTargetSlot.transform.position;

        if (!projectile)
        {
            if (unitCharacter is PlayerCharacterUnit)
            {
                targetPosition -= offset;
            }
            else
            {
                targetPosition += offset;
            }
        }
        else
        {
            // Projectiles aim at the slot itself, raised by projectileTargetPositionOffset,
            // instead of stopping short by offset.
            Vector3 newVector = targetPosition;
            newVector.y += projectileTargetPositionOffset;
            targetPosition = newVector;
        }
        
        targetRotation = Quaternion.LookRotation(targetPosition - transform.position, Vector3.up);
        // Faces from the target back toward the start; it is used for the return run.
        targetRotationInverse = Quaternion.LookRotation(transform.position - targetPosition, Vector3.up);
        originalRotation = unit.transform.rotation;
    }

    protected IEnumerator PlayAttackAnimation()
    {
        unitCharacter.animationController.PlayAttack();
        
        // The slash appears AttackDelay seconds after the animation starts, which is when the
        // caller resumes.
        StartCoroutine(PlaySlashAnimation(AttackDelay));
        yield return new WaitForSeconds(AttackDelay);
    }

    private IEnumerator PlaySlashAnimation(float beforeSlashDelay)
    {
        yield return new WaitForSeconds(beforeSlashDelay);

        ShowSlashEffect();

        yield return null;
    }

    [ContextMenu("SetSlashFront")]
    public void SetSlashFront()
    {
        // Clearing slashFx lets InitSlash take the new prefab. These menu commands get the factory
        // from the scene object named GameController.
        slashFx = null;
        UnitFactory factory = GameObject.Find("GameController").GetComponent<UnitFactory>();
        InitSlash(factory.frontSlashFX, this.gameObject);
    }

    [ContextMenu("SetSlashImpact")]
    public void SetSlashImpact()
    {
        slashFx = null;
        UnitFactory factory = GameObject.Find("GameController").GetComponent<UnitFactory>();
        InitSlash(factory.impactSlashFX, this.gameObject);
    }
    
    [ContextMenu("SetSlashL2R")]
    public void SetSlashL2R()
    {
        slashFx = null;
        UnitFactory factory = GameObject.Find("GameController").GetComponent<UnitFactory>();
        InitSlash(factory.leftToRightSlashFX, this.gameObject);
    }
    
    [ContextMenu("SetSlashR2L")]
    public void SetSlashR2L()
    {
        slashFx = null;
        UnitFactory factory = GameObject.Find("GameController").GetComponent<UnitFactory>();
        InitSlash(factory.rightToLeftSlashFX, this.gameObject);
    }
}
