/*
 * Drives inbox row animations. PlayIdle shows a row and restarts its idle state.
 * PlayClaimAnimation runs a coroutine on a copy of the list, so later changes to the caller's list
 * don't reach it. The coroutine starts each row's claim state and particles in turn, then hides
 * every row and raises the completion event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animations of the inbox rows: the idle state of a row, and the claim animation of claimed rows,
/// played one after another; OnAnimationCompleted is raised when the last one ends.
/// </summary>
public class InboxAnimationController : MonoBehaviour
{
    public event Action OnAnimationCompleted;

    public string idleStateName = "Idle";
    public string claimStateName = "Claim";
    [Tooltip("Seconds a row's claim animation takes")]
    public float claimDuration = 0.6f;
    [Tooltip("Seconds between the starts of two rows' claim animations")]
    public float claimInterval = 0.1f;
    public ParticleController claimParticlePrefab;

    public void PlayIdle(InboxUIItem item)
    {
        item.hidingContainer.SetActive(true);
        if (item.animator != null)
        {
            // Layer -1 and time 0 restart the state from its beginning even when it is already
            // playing.
            item.animator.Play(idleStateName, -1, 0f);
        }
    }

    public void PlayClaimAnimation(List<InboxUIItem> items)
    {
        StartCoroutine(ClaimAnimationRoutine(new List<InboxUIItem>(items)));
    }

    IEnumerator ClaimAnimationRoutine(List<InboxUIItem> items)
    {
        foreach (InboxUIItem item in items)
        {
            if (item.animator != null)
            {
                item.animator.Play(claimStateName, -1, 0f);
            }
            // A row's particle controller is made once and kept on the row for later claims.
            if (item.particleController == null && claimParticlePrefab != null)
            {
                item.particleController = Instantiate(claimParticlePrefab, item.particleContainer, false);
            }
            if (item.particleController != null)
            {
                item.particleController.PlayParticles();
            }
            yield return new WaitForSeconds(claimInterval);
        }
        // With three rows and the defaults, the rows start at 0, 0.1 and 0.2 s and are hidden at
        // 0.3 + 0.6 = 0.9 s.
        yield return new WaitForSeconds(claimDuration);

        foreach (InboxUIItem item in items)
        {
            item.hidingContainer.SetActive(false);
        }
        if (OnAnimationCompleted != null)
        {
            OnAnimationCompleted();
        }
    }
}
