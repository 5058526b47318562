/*
 * Spawns a unit in place: it plays the cast animation, moves the unit to its slot after one frame,
 * and returns it to idle after 3.2 seconds. PlayCount counts the spawns started.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Спавн юнита из ниоткуда
/// </summary>
public class UnitSpawnFromGround : BaseMigrationAnimation
{
    private int playCount;
    public int PlayCount
    {
        get { return playCount; }
    }

    protected override IEnumerator MigrateToPositionRoutineBody(float? forcedDuration = null)
    {
        playCount++;

        PlaySpawningAnimation();
        yield return null;
        unit.transform.position = unit.GetWorldSpaceSlotPosition();
        yield return new WaitForSeconds(3.2f);
        PlayIdleAnimation();
    }

    private void PlaySpawningAnimation()
    {
        anim.PlayState(UnitAnimationStates.Cast);
    }
}
