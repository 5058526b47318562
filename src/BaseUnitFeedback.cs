/*
 * Base for unit feedback animations, run as coroutines on a Unity component. StartFeedback
 * launches a wrapper coroutine that starts the subclass's FeedbackRoutineBody, waits for it and
 * then clears both handles, so only one feedback runs at a time and StopFeedback can cancel both.
 * Subclasses build their bodies from the protected helpers, which move the unit along an arced or
 * flat path, lerp rotation and drive Animator parameters, and they signal progress through the
 * OnFeedbackAction and OnFeedbackEnded events.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseUnitFeedback : MonoBehaviour
{
	public delegate void OnFeedbackActionHandler(BaseUnitFeedback sender);
	public delegate void OnFeedbackEndedHandler(BaseUnitFeedback sender);
	public delegate float InterpolateFunction(float normalizedTime);
	
	public event OnFeedbackActionHandler OnFeedbackAction;
	public event OnFeedbackEndedHandler OnFeedbackEnded;

    private Coroutine feedbackRoutine;
    private Coroutine feedbackBodyRoutine;
    protected Animator animator;
    protected BaseGameUnit unit;
    protected BaseCharacterUnit unitCharacter;
    protected TrailRenderer trail;
    protected bool isSlowMotion = false;
    protected bool isSkyDive = false;

    /// <summary>
    /// Caches the Animator and unit from the same GameObject; Init can replace them later.
    /// </summary>
    private void Awake()
    {
        animator = GetComponent<Animator>();
        unit = GetComponent<BaseGameUnit>();
        unitCharacter = unit as BaseCharacterUnit;
    }

    public void Init(Animator animator, BaseGameUnit unit = null)
    {
        // The animator is always replaced, even with null, but the unit is replaced only when one
        // is given.
        this.animator = animator;
        if (unit != null)
        {
            this.unit = unit;
            this.unitCharacter = unit as BaseCharacterUnit;
        }
    }

    public void SetSlowMotion(bool value)
    {
        isSlowMotion = value;
    }

    public void SetSkyDive(bool value)
    {
        isSkyDive = value;
    }

    public void SetTrail(TrailRenderer trail)
    {
        this.trail = trail;
        if (trail != null)
        {
            trail.enabled = false;
        }
    }

    public void StartFeedback()
    {
        // A second call while a feedback is running is ignored rather than restarting it.
        if (feedbackRoutine == null)
        {
            feedbackRoutine = StartCoroutine(BaseFeedbackRoutineBody());
        }
    }

    public void StopFeedback()
    {
        if (feedbackRoutine != null)
        {
            StopCoroutine(feedbackRoutine);
            feedbackRoutine = null;
            if (feedbackBodyRoutine != null)
            {
                StopCoroutine(feedbackBodyRoutine);
                feedbackBodyRoutine = null;
            }
        }
    }

    private IEnumerator BaseFeedbackRoutineBody()
    {
        // Actual action is defined on child class
        feedbackBodyRoutine = StartCoroutine(FeedbackRoutineBody());
        yield return feedbackBodyRoutine;
        // Clearing the handles once the body finishes lets StartFeedback begin a new run.
        feedbackBodyRoutine = null;

        feedbackRoutine = null;
    }

    protected abstract IEnumerator FeedbackRoutineBody();

	public void RaiseOnFeedbackAction()
	{
		if(OnFeedbackAction != null)
		{
			OnFeedbackAction(this);
		}
	}

	public void RaiseOnFeedbackEnd()
	{
		if(OnFeedbackEnded != null)
		{
			OnFeedbackEnded(this);
		}
	}

	protected IEnumerator JumpToPosition(Vector3 from, Vector3 to, float delay, float duration, float magnitude, bool isSlowMoEffect = false)
	{
        if (trail != null)
        {
            trail.enabled = true;
        }

        // Sky dive swaps in SkyDiveInterpolation; a null function selects the half-sine arc in
        // MoveObjectToPosition.
        InterpolateFunction heightFunc = null;
        if (isSkyDive)
        {
            heightFunc = SkyDiveInterpolation;
        }

        if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

        yield return StartCoroutine(MoveObjectToPosition(from, to, duration, magnitude, unit.gameObject, heightFunc, isSlowMoEffect));

        if (trail != null)
        {
            trail.enabled = false;
        }
    }

    protected IEnumerator DashToPosition(Vector3 from, Vector3 to, float delay, float duration, bool isWayBack = false, bool isSlowMoEffect = false)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // Magnitude 0 keeps the object at its starting y during the move, so only the final snap
        // to the target applies to.y.
        yield return StartCoroutine(MoveObjectToPosition(from, to, duration, 0, unit.gameObject, null, isSlowMoEffect, false, isWayBack));
    }

    protected IEnumerator MoveObjectToPosition(Vector3 from, Vector3 to, float duration, float magnitude, GameObject movingObject, InterpolateFunction heightFunction = null, bool isSlowMoEffect = false, bool ignoreCurve = false, bool isWayBack = false)
    {
        float startTime = Time.timeSinceLevelLoad;
        float totalTime = 0f;
        float startY = movingObject.transform.position.y;
        // The slow-motion window covers the last 0.1 to 0.05 seconds of the move. With duration
        // 0.5 it runs from 0.4 to 0.45, sets the time scale to 0.05 and then restores the scale
        // captured at the start.
        float slowMoStartTime = duration - .1f;
        float slowMoStopTime = duration - .05f;
        float currentTimeScale = Time.timeScale;
        float slowMoTimeScale = 0.05f;
        bool feedbackEnded = false;
        while (totalTime <= duration)
        {
            float distance = totalTime / duration;
            // SmoothStep eases the horizontal progress in and out, but the height uses the raw
            // fraction: with magnitude 2, sin(pi*0.5) lifts the object 2 units above startY at
            // mid-move.
            Vector3 newPosition = Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, distance));
            if (!ignoreCurve)
            {
                if (heightFunction != null)
                {
                    newPosition.y = startY + magnitude * heightFunction(distance);
                }
                else
                {
                    newPosition.y = startY + magnitude * Mathf.Sin(Mathf.PI * distance);
                }
            }
            movingObject.transform.position = newPosition;

            yield return null;

            // Time.timeSinceLevelLoad follows the time scale, so while time is slowed the window
            // lasts much longer in real time.
            totalTime = (Time.timeSinceLevelLoad - startTime);

            if (!TestGameplay.IsBotPlay)
            {
                // slow motion should not be used in Test GamePlay
                if (totalTime > slowMoStartTime && isSlowMoEffect && totalTime < slowMoStopTime)
                {
                    Time.timeScale = slowMoTimeScale;
                }

                if (totalTime > slowMoStopTime && isSlowMoEffect)
                {
                    Time.timeScale = currentTimeScale;
                }
            }
        }

        // The last position set inside the loop can fall short of the end, so the object is
        // snapped exactly to the target.
        movingObject.transform.position = to;
        yield return null;
    }

    protected IEnumerator DoLerpRotate(Quaternion targetRotation, float rotateDuration)
    {
        Quaternion sourceRotation = transform.rotation;
        float startTime = Time.timeSinceLevelLoad;
        float currentDuration = 0f;
        while (currentDuration <= rotateDuration && sourceRotation != targetRotation)
        {
            currentDuration = Time.timeSinceLevelLoad - startTime;
            float nomalizedDuration = currentDuration / rotateDuration;
            // A zero rotateDuration on the first frame gives 0 divided by 0; breaking out falls
            // through to the snap below.
            if (float.IsNaN(nomalizedDuration))
            {
                break;
            }
            Quaternion currentRotation = Quaternion.Lerp(sourceRotation, targetRotation, Mathf.SmoothStep(0, 1f, nomalizedDuration));
            transform.rotation = currentRotation;
            yield return null;
        }
        transform.rotation = targetRotation;
    }

    private float SkyDiveInterpolation(float normalizedTime)
    {
        // Squaring time moves the peak late: at t 0.5 the height is sin(pi/4), about 0.71, and the
        // full height comes near t 0.71, before a quicker drop.
        float newX = Mathf.Pow(normalizedTime, 2);
        return Mathf.Sin(Mathf.PI * newX);
    }

    protected void SetRandomAnimatorValue(string property, int min, int max)
    {
        if (animator != null)
        {
            animator.SetInteger(property, Util.GetRandomRange(min, max));
        }
    }

    protected void SetTriggerAndReset(string property)
    {
        if (animator != null)
        {
            animator.SetTrigger(property);
        }

        // The trigger is cleared after 0.1 seconds so a trigger the animator has not consumed does
        // not fire later. The reset is scheduled even when no animator is set.
        StartCoroutine(ResetTriggerRoutineBody(property));
    }

    private IEnumerator ResetTriggerRoutineBody(string property)
    {
        yield return new WaitForSeconds(0.1f);

        if (animator != null)
        {
            animator.ResetTrigger(property);
        }
    }
}
