/*
 * Eases a camera in toward a unit and back out again. ZoomIn records the camera's position,
 * rotation and orthographic size, then starts coroutines that either shrink the orthographic size
 * or move a perspective camera, and can also turn the camera toward the unit. ZoomOut runs the
 * same coroutines from the camera's current state back to the values recorded by the last ZoomIn,
 * so it depends on a ZoomIn having run first. Each coroutine writes to focusCamera once per frame
 * with smoothstep easing and then snaps to its end value, and the move, size and turn coroutines
 * run side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFocus : MonoBehaviour
{
    public Camera focusCamera;
    /// <summary>
    /// Snapshot taken at each ZoomIn; ZoomOut and ResetPosition return the camera to these values.
    /// </summary>
    private Vector3 originalPosition;
    private Quaternion originalRotation;
    private float originalSize;

    /// <summary>
    /// Offset added to the unit's position to get the point the camera approaches and faces.
    /// </summary>
    public Vector3 zoomPosition = new Vector3(0.0f, 2.0f, 0.0f);

    /// <summary>
    /// Durations in seconds of the zoom coroutines and the turn coroutine.
    /// </summary>
    public float zoomSpeed = 1.0f;
    public float lookSpeed = 0.55f;

    /// <summary>
    /// Fraction of the way from the camera to the target point that a perspective zoom covers; 0.4
    /// stops 40% of the way there.
    /// </summary>
    public float zoomPerspectiveValue = 0.4f;
    /// <summary>
    /// Multiplier on the saved orthographic size, so with 0.4 a size of 5 zooms to 2.
    /// </summary>
    public float zoomOrthographicValue = 0.4f;
    public bool enableCameraRotation = true;

    public void ZoomIn(GameObject unit)
    {
        SaveOriginalPosition();

        var zoomTargetPos = unit.transform.position + zoomPosition;
        // Example: with the camera at (0,10,-10) and the target at (0,2,0), a value of 0.4 gives
        // (0,6.8,-6).
        var zoomToPos = Vector3.Lerp(this.focusCamera.transform.position, zoomTargetPos, zoomPerspectiveValue);

        if (this.focusCamera.orthographic)
        {
            StartCoroutine(
                ZoomOrthographic(
                    originalSize,
                    originalSize * this.zoomOrthographicValue,
                    this.zoomSpeed
                )
            );
        }
        else
        {
            StartCoroutine(
                ZoomPerspective(
                    originalPosition,
                    zoomToPos,
                    this.zoomSpeed
                )
            );
        }

        if (this.enableCameraRotation)
        {
            // The rotation is aimed from the camera's starting position, but the perspective move
            // stays on the line toward the target, so the camera still faces the target when both
            // finish.
            StartCoroutine(
                Look(
                    originalRotation,
                    (Quaternion.LookRotation((unit.transform.position + this.zoomPosition) - this.focusCamera.transform.position)),
                    this.lookSpeed
                )
            );
        }
        
    }

    public void ZoomOut()
    {
        // Both branches start from the camera's current values, so a zoom-in that is still in
        // progress reverses from wherever it has reached.
        if (this.focusCamera.orthographic)
        {
            StartCoroutine(
                ZoomOrthographic(
                    this.focusCamera.orthographicSize,
                    originalSize,
                    this.zoomSpeed
                )
            );
        }
        else
        {
            StartCoroutine(
                ZoomPerspective(
                    this.focusCamera.transform.position,
                    originalPosition,
                    this.zoomSpeed
                )
            );
        }

        if (this.enableCameraRotation)
        {
            StartCoroutine(
                Look(
                    this.focusCamera.transform.rotation,
                    originalRotation,
                    this.lookSpeed
                )
            );
        }
    }

    void SaveOriginalPosition()
    {
        this.originalPosition = this.focusCamera.transform.position;
        this.originalRotation = this.focusCamera.transform.rotation;
        this.originalSize = this.focusCamera.orthographicSize;
    }

    /// <summary>
    /// Snaps instantly and does not stop coroutines that are running, which overwrite these values
    /// on their next frame.
    /// </summary>
    public void ResetPosition()
    {
        this.focusCamera.transform.position = originalPosition;
        this.focusCamera.transform.rotation = originalRotation;
        this.focusCamera.orthographicSize = originalSize;
    }

    IEnumerator Look(Quaternion from, Quaternion to, float duration)
    {
        // timeSinceLevelLoad is scaled time, so a slower or paused Time.timeScale stretches or
        // halts the animation.
        float startTime = Time.timeSinceLevelLoad;
        float totalTime = 0.0f;

        GameObject movingObject = this.focusCamera.gameObject;

        while (totalTime <= duration)
        {

            // Progress runs from 0 to 1 and is eased by SmoothStep; with a duration of 1, a frame
            // at 0.25s gives 0.15625, and one at 0.5s gives 0.5.
            var distance = totalTime / duration;
            Quaternion newRotation = Quaternion.Lerp(from, to, Mathf.SmoothStep(0f, 1f, distance));
            movingObject.transform.rotation = newRotation;

            yield return null;

            totalTime = Time.timeSinceLevelLoad - startTime;
        }

        // The last frame inside the loop usually lands short of 1, so the end value is set exactly
        // here.
        movingObject.transform.rotation = to;

        yield return null;
    }

    IEnumerator ZoomPerspective(Vector3 from, Vector3 to, float duration)
    {
        float startTime = Time.timeSinceLevelLoad;
        float totalTime = 0.0f;

        GameObject movingObject = this.focusCamera.gameObject;

        while (totalTime <= duration)
        {

            var distance = totalTime / duration;
            Vector3 newPosition = Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, distance));
            movingObject.transform.position = newPosition;

            yield return null;

            totalTime = Time.timeSinceLevelLoad - startTime;
        }

        movingObject.transform.position = to;

        yield return null;
    }

    IEnumerator ZoomOrthographic(float from, float to, float duration)
    {
        float startTime = Time.timeSinceLevelLoad;
        float totalTime = 0.0f;

        while (totalTime <= duration)
        {

            var distance = totalTime / duration;
            float newSize = Mathf.Lerp(from, to, Mathf.SmoothStep(0f, 1f, distance));
            this.focusCamera.orthographicSize = newSize;

            yield return null;

            totalTime = Time.timeSinceLevelLoad - startTime;
        }

        this.focusCamera.orthographicSize = to;

        yield return null;
    }

}
