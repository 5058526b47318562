using System.Collections;
using UnityEngine;

/// <summary>
/// Intro of a world map menu part: it slides in from its place moved by offset over duration, then
/// tells the part's UIAnimationEventHandler that its animation finished.
/// </summary>
public class AnimationMoveOutController : MonoBehaviour
{
    public Vector2 offset = new Vector2(0, -200);
    public float duration = 0.5f;
    public Animator animator;
    public string moveOutStateName = "MoveOut";

    RectTransform rectTransform;
    Vector2 restPosition;
    bool restPositionKnown;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        restPosition = rectTransform.anchoredPosition;
        restPositionKnown = true;
    }

    public void MoveOutAnimation()
    {
        StopAllCoroutines();
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            animator.Play(moveOutStateName, -1, 0f);
        }
        StartCoroutine(MoveOutRoutine());
    }

    /// <summary>
    /// Puts the part where the intro would end, at once.
    /// </summary>
    public void EndAnimation()
    {
        StopAllCoroutines();
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            animator.Play(moveOutStateName, -1, 1f);
        }
        SetPosition(1);
        RaiseFinished();
    }

    IEnumerator MoveOutRoutine()
    {
        float time = 0;
        while (time < duration)
        {
            SetPosition(time / duration);
            yield return null;
            time += Time.deltaTime;
        }
        SetPosition(1);
        RaiseFinished();
    }

    void SetPosition(float t)
    {
        if (!restPositionKnown)
        {
            return;
        }
        rectTransform.anchoredPosition = Vector2.Lerp(restPosition + offset, restPosition, Mathf.SmoothStep(0, 1, t));
    }

    void RaiseFinished()
    {
        UIAnimationEventHandler eventHandler = GetComponent<UIAnimationEventHandler>();
        if (eventHandler != null)
        {
            eventHandler.RaiseOnAnimationFinishedEvent();
        }
    }
}
