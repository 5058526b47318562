/*
 * Drops a unit onto its slot from above: it is placed at height 10 over the slot and waits while
 * the game is running. Then it falls in 0.3 seconds, shakes the camera, plays the ground-cracking
 * effect and raises OnHitTheGround. Init must supply the gameplay manager and the effect before a
 * migration runs. PlayCount counts the migrations started.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Падение юнита сверху
/// </summary>
public class UnitFallFromAbove : BaseMigrationAnimation
{
    public delegate void OnHitTheGroundHandler(UnitFallFromAbove sender);
    public event OnHitTheGroundHandler OnHitTheGround;

    private float offsetY = 10;
    private float fallDuration = 0.3f;

    private GameplayManager gameplay;
    private GroundCrackingEffect fx;

    private int playCount;
    public int PlayCount
    {
        get { return playCount; }
    }

    public void Init(GameplayManager gameplay, GroundCrackingEffect fx)
    {
        this.gameplay = gameplay;
        this.fx = fx;
    }

    protected override IEnumerator MigrateToPositionRoutineBody(float? forcedDuration = null)
    {
        playCount++;
        yield return null;

        Vector3 targetPosition = unit.GetWorldSpaceSlotPosition();
        Vector3 startPosition = targetPosition;
        // Only the height changes, so the unit falls straight down onto its slot.
        startPosition.y = offsetY;

        unit.transform.position = startPosition;

        // The fall waits until the game state leaves Running, then another 0.4 seconds.
        while (gameplay.GameState == GameStateEnum.Running)
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(0.4f);

        PlayFallingAnimation();
        yield return StartCoroutine(DoLerpTranslation(targetPosition, fallDuration));
        PlayIdleAnimation();
        
        PlayGroundBreaking();
    }

    private void PlayFallingAnimation()
    {

    }

    private void PlayGroundBreaking()
    {
        CameraShake.action.EnableShake();
        fx.Play();

        if (OnHitTheGround != null)
            OnHitTheGround(this);
    }
}
