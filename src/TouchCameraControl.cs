using System;
using UnityEngine;

/// <summary>
/// Pans the world map camera by dragging, within the bounds of minPosition and maxPosition (x and
/// z), and scrolls it by itself to a point; CameraStopScrollingEvent is raised when such a scroll
/// ends.
/// </summary>
public class TouchCameraControl : MonoBehaviour
{
    public event EventHandler CameraStopScrollingEvent;

    public Camera targetCamera;
    public Vector3 minPosition;
    public Vector3 maxPosition;
    [Tooltip("World units moved per screen pixel dragged")]
    public float dragSpeed = 0.02f;
    [Tooltip("Seconds an automatic scroll takes")]
    public float autoScrollDuration = 0.5f;

    Vector3 lastPointer;
    bool dragging;
    bool autoScrolling;
    Vector3 scrollFrom;
    Vector3 scrollTo;
    float scrollTime;

    Transform CameraTransform
    {
        get { return targetCamera != null ? targetCamera.transform : transform; }
    }

    /// <summary>
    /// Brings the camera over worldPosition, keeping its height and its offset to the ground.
    /// </summary>
    public void AutoScrollToPosition(Vector3 worldPosition, bool smooth)
    {
        Vector3 current = CameraTransform.position;
        Vector3 lookPoint = GroundPointInView();
        Vector3 target = ClampToBounds(new Vector3(current.x + worldPosition.x - lookPoint.x, current.y, current.z + worldPosition.z - lookPoint.z));
        dragging = false;
        if (!smooth || autoScrollDuration <= 0)
        {
            CameraTransform.position = target;
            FinishAutoScroll();
            return;
        }
        scrollFrom = current;
        scrollTo = target;
        scrollTime = 0;
        autoScrolling = true;
    }

    void Update()
    {
        if (autoScrolling)
        {
            scrollTime += Time.deltaTime;
            float t = Mathf.Clamp01(scrollTime / autoScrollDuration);
            CameraTransform.position = Vector3.Lerp(scrollFrom, scrollTo, Mathf.SmoothStep(0, 1, t));
            if (t >= 1)
            {
                FinishAutoScroll();
            }
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            dragging = true;
            lastPointer = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
        }
        else if (dragging && Input.GetMouseButton(0))
        {
            Vector3 delta = Input.mousePosition - lastPointer;
            lastPointer = Input.mousePosition;
            Vector3 position = CameraTransform.position;
            CameraTransform.position = ClampToBounds(new Vector3(position.x - delta.x * dragSpeed, position.y, position.z - delta.y * dragSpeed));
        }
    }

    void FinishAutoScroll()
    {
        autoScrolling = false;
        if (CameraStopScrollingEvent != null)
        {
            CameraStopScrollingEvent(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Where the camera's view line meets the ground (y = 0); straight below it when it looks
    /// level or up.
    /// </summary>
    Vector3 GroundPointInView()
    {
        Vector3 origin = CameraTransform.position;
        Vector3 forward = CameraTransform.forward;
        if (forward.y >= -0.0001f)
        {
            return new Vector3(origin.x, 0, origin.z);
        }
        float distance = -origin.y / forward.y;
        return origin + forward * distance;
    }

    Vector3 ClampToBounds(Vector3 position)
    {
        if (minPosition == maxPosition)
        {
            return position;
        }
        position.x = Mathf.Clamp(position.x, minPosition.x, maxPosition.x);
        position.z = Mathf.Clamp(position.z, minPosition.z, maxPosition.z);
        return position;
    }
}
