/*
 * Runs an opponent's magic-ball attack as one coroutine. After the creation delay it spawns a
 * projectile, detaches it and eases it to a point offset from its spawn position, then adds it to
 * the opponent's shared magicBalls list. After the firing delay, each non-null entry in that list
 * is flown to the target in turn, destroyed on arrival and followed by the feedback action and hit
 * effect. The list is then cleared, the feedback end is raised after delayAfterHit, and the
 * opponent is asked to summon a fresh ball using the serialized MagicBallData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackMagicBallFeedback : UnitAttackProjectileFeedback
{

    public Vector3 readyToThrowPositionOffset;
    /// <summary>
    /// World-space point the new ball hovers at before launch; it is recomputed on every attack
    /// from the spawn position plus readyToThrowPositionOffset.
    /// </summary>
    private Vector3 readyToThrowposition;
    public float projectilePrepareDuration;

    [SerializeField]
    private List<MagicBallData> magicBallData;

    protected override IEnumerator FeedbackRoutineBody()
    {
        OpponentUnit oppo = unit as OpponentUnit;
        // wait for creation delay
        yield return new WaitForSeconds(creationDelay);
        UpdatePositionVariables(false);
        // create projectile
        var projectile = CreateProjectile();
        if (projectile != null)
        {
            // For example, a spawn at (0, 1, 0) with an offset of (0, 2, 0) gives a ready point of
            // (0, 3, 0).
            readyToThrowposition = projectile.transform.position + readyToThrowPositionOffset;
            // With worldPositionStays set to true, the ball keeps its world position, and later
            // moves are no longer carried by its former parent.
            projectile.transform.SetParent(null, true);
            // move projectile to its ready-to-throw position
            yield return StartCoroutine(MoveObjectToPosition(projectile.transform.position,
                                    readyToThrowposition,
                                    projectilePrepareDuration,
                                    jumpToTargetMagnitude,
                                    projectile,
                                    null,
                                    false,
                                    true,
                                    false));
        }
        //wait for projectile fly
        oppo.magicBalls.Add(projectile);
        // Launch waits for firingDelay, measured in scaled time like the other delays, so speed-up
        // shortens it.
        yield return new WaitForSeconds(firingDelay);
        // Launches are sequential because each move is awaited, so every ball in the list flies,
        // hits and is destroyed before the next one starts.
        foreach (var magicBall in oppo.magicBalls)
        {
            // Entries destroyed elsewhere compare equal to null under Unity's object rules and are
            // skipped.
            if (magicBall != null)
            {
                MagicBallController magicBallController = magicBall.GetComponent<MagicBallController>();
                if (magicBallController != null)
                {
                    magicBallController.DisableRotate();
                    magicBallController.PlayThrowSound();
                }

                ParticleController particle = magicBall.GetComponent<ParticleController>();
                if (particle != null)
                {
                    particle.EnableParticles();
                }
                yield return StartCoroutine(MoveObjectToPosition(magicBall.transform.position,
                                        targetPosition,
                                        moveToTargetDuration,
                                        jumpToTargetMagnitude,
                                        magicBall,
                                        null,
                                        false,
                                        true,
                                        false));
                // destroy projectile when reach target
                DestroyProjectile(magicBall);

                // attack effect
                RaiseOnFeedbackAction();
                PlayHitEffect();
            }

        }
        // Clearing the list stops a later attack from relaunching balls that were already
        // destroyed here.
        oppo.magicBalls.Clear();
        // wait for delay after hit
        yield return new WaitForSeconds(delayAfterHit);

        // end of feedback
        RaiseOnFeedbackEnd();


        if (oppo != null)
        {
            // The replacement ball uses the projectile prefab that matches the unit's element.
            oppo.SummonMagicBall(ElementProjectilePair.GetProjectileByElement(unitCharacter.Element, projectilePrefabs), magicBallData);
        }
    }


}

/// <summary>
/// Settings handed unchanged to SummonMagicBall; this file reads none of these fields itself, and
/// being serializable lets them be edited in the Inspector.
/// </summary>
[System.Serializable]
public class MagicBallData
{
    public float speed;
    public float distanceToOrbit;
    public Transform orbitObject;
    public Vector3 orbit;
    public Transform UnitTransform;
    public Vector3 offset;
}
