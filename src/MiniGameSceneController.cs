/*
 * Handles a unit hitting a rock. Stun is subscribed to every team unit's OnHitRock on start and
 * removed on destroy. Each hit takes a stun effect from the pool, attaches it to the unit, sets
 * the team's stun duration, returns the effect after that duration and shakes the camera.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class MiniGameSceneController : MonoBehaviour
{
    public bool test;

    [Header ("Mini Game References")]
    
    public CameraShake shake;

    public MiniGameTeamController teamController;

    public PoolEntry stunPrefab;

    public float stunDuration;

    public MixPool pool;
    
    #region Mono
    
    void Start ()
    {
        RegisterUnits ();
        if (test)
            return;
    }
    
    #endregion    
    
    #region Units

    private void RegisterUnits () 
    {
        foreach (var unit in teamController.units)
        {
            unit.OnHitRock += Stun;
        }
    }
    
    private void Stun (MiniGameUnit sender)
    {
        var entry = pool.GetPoolEntry <PoolEntry> (stunPrefab);
        // Passing true keeps the world position during reparenting; the next line then moves the
        // effect to the unit's origin.
        entry.transform.SetParent (sender.transform, true);
        entry.transform.localPosition = Vector3.zero;

        teamController.SetStunDuration (stunDuration);
        entry.ReleaseToPool (stunDuration);

        ShakeCamera ();
    }
    
    private void ShakeCamera ()
    {
        shake.EnableShake (0.05F);
    }
    
    /// <summary>
    /// Unsubscribes from the same units list, so no unit keeps a handler pointing at this destroyed
    /// controller.
    /// </summary>
    void OnDestroy ()
    {
        foreach (var unit in teamController.units)
        {
            unit.OnHitRock -= Stun;
        }
    }

    #endregion
}
