/*
 * Turns left-button pointer input into click, hold and hold-ended events. Pointer down starts a
 * timer, and Update marks the press as a hold once holdDuration has passed. Pointer up then fires
 * OnClick or OnHoldEnded, depending on whether that happened, and a drag ends the press early.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonHoldingEvent : MonoBehaviour, IEventSystemHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public float holdDuration = 0.5f;
    public UnityEvent OnClick;
    public UnityEvent OnHold;
    public UnityEvent OnHoldEnded;

    float pointerDownTime;
    bool pointerDown;
    bool holded;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // Unscaled time keeps hold timing working while Time.timeScale is 0 or slowed.
        pointerDownTime = Time.unscaledTime;
        pointerDown = true;
        holded = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (holded)
        {
            HoldEnded();
        }
        else
        {
            Clicked();
        }
    }

    /// <summary>
    /// Clears pointerDown, so Update never promotes this press to a hold. If a hold was already
    /// reached, OnHoldEnded fires here, and the later pointer-up finds pointerDown false and fires
    /// nothing more.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        HoldEnded();
    }

    void Update()
    {
        // Once holded is set, this returns early, so OnHold fires only once per press.
        if (!pointerDown || holded)
        {
            return;
        }

        // Strict comparison: with 0.5, a press at 2.0s becomes a hold on the first frame after
        // 2.5s.
        if (Time.unscaledTime - pointerDownTime > holdDuration)
        {
            holded = true;
        }

        if (holded && OnHold != null)
        {
            OnHold.Invoke();
        }
    }

    private void HoldEnded()
    {
        if (pointerDown && holded && OnHoldEnded != null)
        {
            OnHoldEnded.Invoke();
        }

        pointerDown = false;
    }

    private void Clicked()
    {
        if (!holded && OnClick != null)
        {
            OnClick.Invoke();
        }

        pointerDown = false;
    }
}
