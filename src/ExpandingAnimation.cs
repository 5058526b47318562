/*
 * Pulses an object's scale around its starting size. It grows from min to max and back
 * expansionCount times, rests, and repeats while playing is set. Scales are factors of the
 * localScale read in Start, so with the defaults one round takes 2 × 2 × 0.2 + 0.4 = 1.2 seconds.
 */
using System.Collections;
using UnityEngine;

public class ExpandingAnimation : MonoBehaviour
{
    private GameObject expandingObject;
    
    private Vector3 initialScale;

    private Coroutine animationRoutine;

    private bool playing;

    public float minScale = 0.95f;
    public float maxScale = 1.05f;
    public int expansionCount = 2;

    public float durationPerExpansion = 0.2f;
    public float restingDuration = 0.4f;

    public bool autoStart = true;

    private void Start()
    {
        this.expandingObject = this.gameObject;
        this.initialScale = this.expandingObject.transform.localScale;

        if (this.autoStart)
        {
            this.StartAnimation();
        }
    }
    
    public void StartAnimation()
    {
        this.playing = true;

        // If a routine is already running it keeps going, so calling this twice starts only one.
        if (this.animationRoutine == null)
        {
            this.animationRoutine = StartCoroutine(this.AnimationRoutineBody());
        }
    }

    public void StopAnimation()
    {
        // Clearing the flag lets the running routine end after its current round and rest, rather
        // than at once.
        this.playing = false;
        this.SetScale(1);
    }

    private void OnDestroy()
    {
        this.StopAnimation();
    }

    private void OnEnable()
    {
        if (this.playing)
        {
            this.StartAnimation();
        }
    }

    private void OnDisable()
    {
        // The flag is restored after the stop so that OnEnable can start the pulse again.
        bool isPlaying = this.playing;
        this.StopAnimation();
        this.StopAllCoroutines();
        this.animationRoutine = null;
        this.playing = isPlaying;
    }

    private IEnumerator AnimationRoutineBody()
    {
        while (this.playing)
        {
            for (int i = 0; i < this.expansionCount; i++)
            {
                yield return StartCoroutine(this.ScaleRoutineBody(this.minScale, this.maxScale));
                yield return StartCoroutine(this.ScaleRoutineBody(this.maxScale, this.minScale));
            }
            
            yield return new WaitForSeconds(this.restingDuration);
        }

        this.animationRoutine = null;
        this.SetScale(1);
    }

    private IEnumerator ScaleRoutineBody(float startScale, float targetScale)
    {   
        float startTime = Time.time;
        float normalizedTime = 0f;
        
        // When the start and target scales are equal, the loop is skipped and only the final scale
        // is set.
        while (normalizedTime <= 1f && startScale != targetScale)
        {
            float newScale = Mathf.Lerp(startScale, targetScale, normalizedTime);
            SetScale(newScale);
            
            yield return null;
            
            normalizedTime = (Time.time - startTime) / this.durationPerExpansion;
        }

        this.SetScale(targetScale);
    }

    private void SetScale(float scale)
    {
        // Scale is only written while the object is active in the hierarchy.
        if (this.expandingObject != null && this.expandingObject.activeInHierarchy)
        {
            this.expandingObject.transform.localScale = this.initialScale * scale;
        }
    }
}
