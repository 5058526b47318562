/*
 * Plays a ranged attack. The unit turns to its target, plays the attack animation and creates a
 * projectile, chosen by its element, at a mount point. The projectile flies to the target, and
 * then the hit action and impact effect follow. UpdatePositionVariables(true) raises the aim point
 * instead of stopping short of the target. If no projectile can be made, the action and hit effect
 * fire right after the firing delay.
 */
using System.Collections;
using UnityEngine;

public class UnitAttackProjectileFeedback : UnitAttackFeedback
{
    public Transform startParent;
    public Vector3 startOffset;
    
    public float creationDelay = 0f;
    public float firingDelay = 0f;
    public float delayAfterHit = 0f;
    
    public GameObject hitFxPrefab;
    public float hitFxDestroyDelay;
    public float projectileDestroyDelay;

    /// <summary>
    /// Searched by element, and the first pair that matches is used.
    /// </summary>
    public ElementProjectilePair[] projectilePrefabs;

    protected override IEnumerator FeedbackRoutineBody()
    {
        UpdatePositionVariables(true);
        StartCoroutine(DoLerpRotate(targetRotation, rotateDuration));
        
        
        yield return StartCoroutine(PlayAttackAnimation());

        GameObject projectile = CreateProjectile();
        yield return new WaitForSeconds(firingDelay);
        if (projectile != null)
        {
            // Unparented before flight so it moves in world space and stops following the unit.
            projectile.transform.SetParent(null, true);
            yield return StartCoroutine(MoveObjectToPosition(projectile.transform.position, targetPosition, moveToTargetDuration, jumpToTargetMagnitude, projectile, null, false, true));
            DestroyProjectile(projectile);
        }

        // The unit turns back while the hit is raised, not before it.
        StartCoroutine(DoLerpRotate(originalRotation, rotateDuration));
        

        RaiseOnFeedbackAction();
        PlayHitEffect();
        yield return new WaitForSeconds(delayAfterHit);

        RaiseOnFeedbackEnd();
    }
    
    

    protected GameObject CreateProjectile()
    {
        // A missing prefab list, a missing mount point or no match for the unit's element each
        // return null with a warning.
        if (projectilePrefabs.IsNullOrEmpty() || startParent == null)
        {
            ConsoleLog.LogWarning("[UnitAttackProjectileFeedback] missing prefab or parent");
            return null;
        }

        GameObject prefab = ElementProjectilePair.GetProjectileByElement(unitCharacter.Element, projectilePrefabs);
        if (prefab == null)
        {
            ConsoleLog.LogWarning("[UnitAttackProjectileFeedback] no projectile for element");
            return null;
        }

        GameObject projectile = Instantiate(prefab);
        projectile.transform.SetParent(startParent, true);
        projectile.transform.localPosition = startOffset;

        return projectile;
    }

    protected void DestroyProjectile(GameObject projectile)
    {
        // Meshes are hidden at once so the projectile vanishes on arrival, while the object stays
        // alive for projectileDestroyDelay more seconds.
        HideMesh hideMesh = projectile.GetComponent<HideMesh>();
        if (hideMesh != null)
            hideMesh.HideMeshes();

        Destroy(projectile, projectileDestroyDelay);
    }

    protected void PlayHitEffect()
    {
        if (hitFxPrefab == null)
            return;

        GameObject hitFx = Instantiate(hitFxPrefab);
        hitFx.transform.position = targetPosition;

        Destroy(hitFx, hitFxDestroyDelay);
    }
}

[System.Serializable]
public class ElementProjectilePair
{
    public ElementalTypes element;
    public GameObject projectile;

    public static GameObject GetProjectileByElement(ElementalTypes element, ElementProjectilePair[] elementProjectilePair)
    {
        // Returns null when no pair matches the element.
        foreach (ElementProjectilePair pair in elementProjectilePair)
        {
            if (pair.element == element)
            {
                return pair.projectile;
            }
        }

        return null;
    }
}
