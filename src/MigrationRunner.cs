/*
 * Moves a unit to its slot by turning to face the slot, running there, then turning to a fixed
 * facing. Run time comes from the distance along z at a set speed, unless the caller forces a
 * duration. Each turn takes 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

public class MigrationRunner : BaseMigrationAnimation
{
    private float runSpeedZ = 10;
    private float rotateDuration = 0.3f;
    /// <summary>
    /// (0,1,0,0) is a 180-degree turn about the y axis, and the unit ends every migration facing
    /// this way.
    /// </summary>
    private Quaternion originalRotation = new Quaternion(0, 1, 0, 0);

    protected override IEnumerator MigrateToPositionRoutineBody(float? forcedDuration = null)
    {
        yield return null;
        
        Vector3 targetPosition = unit.GetWorldSpaceSlotPosition();
        Quaternion targetRotation = Quaternion.LookRotation(targetPosition - transform.position, Vector3.up);
        
        yield return StartCoroutine(DoLerpRotate(targetRotation, rotateDuration));
        
        // If the unit is already at its slot, the run is skipped, but both turns still play.
        if (targetPosition != transform.position)
        {
            PlayRunAnimation();
            yield return StartCoroutine(DoLerpTranslation(targetPosition, forcedDuration));
            PlayIdleAnimation();
        }
        
        yield return StartCoroutine(DoLerpRotate(originalRotation, rotateDuration));
    }

    private IEnumerator DoLerpTranslation(Vector3 targetPosition, float? forcedDuration = null)
    {
        Vector3 currentPosition = transform.position;
        float distanceZ = Mathf.Abs(targetPosition.z - currentPosition.z);
        // Only the z distance sets the time: moving 5 along z at speed 10 takes 0.5 seconds,
        // whatever the x change.
        float duration = distanceZ / runSpeedZ;

        if (forcedDuration != null && forcedDuration != null)
        {
            duration = (float)forcedDuration;
        }

        return base.DoLerpTranslation(targetPosition, duration);
    }
}
