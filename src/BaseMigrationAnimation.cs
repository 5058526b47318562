/*
 * Moves and turns a character to its slot over time, and drives its run and idle animations along
 * the way. In bot play, MigrateToPosition snaps the character straight to its slot. Otherwise it
 * starts the subclass routine, which can chain the two lerp coroutines. All of these use the unit
 * and animation controller that Awake fetches from the same object.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseMigrationAnimation : MonoBehaviour
{
    protected BaseCharacterUnit unit;
    protected UnitAnimationController anim;

    protected virtual void Awake()
    {
        this.unit = GetComponent<BaseCharacterUnit>();
        this.anim = GetComponent<UnitAnimationController>();
    }

    public virtual void MigrateToPosition(float? forcedDuration = null)
    {
        if (TestGameplay.IsBotPlay)
        {
            // In bot play the character is placed at once, with no coroutine or animation.
            transform.position = this.unit.GetWorldSpaceSlotPosition(false);
        }
        else
        {
            StartCoroutine(this.MigrateToPositionRoutineBody(forcedDuration));
        }
    }

    protected IEnumerator DoLerpRotate(Quaternion targetRotation, float rotateDuration)
    {
        var sourceRotation = this.transform.rotation;

        var startTime = Time.timeSinceLevelLoad;
        var currentDuration = 0.0f;

        // The loop runs until the elapsed time passes the duration, and it is skipped when the
        // character already faces the target.
        while (currentDuration <= rotateDuration && sourceRotation != targetRotation)
        {
            currentDuration = Time.timeSinceLevelLoad - startTime;
            var nomalizedDuration = currentDuration / rotateDuration;
            if (float.IsNaN(nomalizedDuration))
            {
                break;
            }

            var currentRotation = Quaternion.Slerp(sourceRotation, targetRotation, nomalizedDuration);

            this.transform.rotation = currentRotation;

            yield return null;
        }

        // The last frame's fraction can fall just short of 1, so the rotation is set exactly at
        // the end.
        this.transform.rotation = targetRotation;
    }

    protected IEnumerator DoLerpTranslation(Vector3 targetPosition, float lerpDuration)
    {
        var sourcePosition = transform.position;

        var startTime = Time.timeSinceLevelLoad;
        var currentDuration = 0.0f;

        while (currentDuration <= lerpDuration && sourcePosition != targetPosition)
        {
            currentDuration = Time.timeSinceLevelLoad - startTime;
            var nomalizedDuration = currentDuration / lerpDuration;
            var currentPosition = Vector3.Lerp(sourcePosition, targetPosition, nomalizedDuration);
            // A zero duration makes the first fraction 0/0, which gives a NaN position. The loop
            // then stops, and the line after it snaps to the target.
            if (float.IsNaN(currentPosition.x) || float.IsNaN(currentPosition.y) || float.IsNaN(currentPosition.z))
            {
                break;
            }
            
            this.transform.position = currentPosition;
            yield return null;
        }

        this.transform.position = targetPosition;
    }

    protected void PlayRunAnimation()
    {
        if (this.anim != null)
        {
            this.anim.PlayRun();
        }
    }

    protected void PlayIdleAnimation()
    {
        if (this.anim != null)
        {
            this.anim.PlayIdle();
        }
    }

    protected abstract IEnumerator MigrateToPositionRoutineBody(float? forcedDuration = null);
}
