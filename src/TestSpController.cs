/*
 * Plays a scripted special attack for testing. StartSpecialAttack runs a coroutine that hides the
 * UI canvas, enables the special camera, plays the movement animation and, after startDelay,
 * triggers the raven's attack. It also starts a separate timer that makes the demon knight react
 * after getHitDelay. After animationLength it triggers the run animations, restores the UI and
 * idles the raven. After runningDuration it idles the tactic raven.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TestSPController : MonoBehaviour
{
    public Canvas uiCanvas;
    public Camera specialCamera;
    public Animator tacticRavenAnimator;
    public Animator tacticRavenMovementAnimator;
    public Animator ravenANimator;
    public Animator movementAnimator;
    public Animator demonKnight;
    string specialAttackState = "SpecialAttack";

    public float animationLength = 3f;
    public float startDelay = 0.3f;
    public float runningDuration = 1f;
    public float getHitDelay = 2.5f;
    public void StartSpecialAttack()
    {
        StartCoroutine(SpecialAttackRoutine());
    }
    IEnumerator SpecialAttackRoutine()
    {
        TurnSpecialAttackMode(true);
        // Plays the SpecialAttack state on layer 0 from normalised time 0, restarting it even if
        // it is already playing.
        movementAnimator.Play(specialAttackState,0,0);
        yield return new WaitForSeconds(startDelay);
        ravenANimator.SetTrigger("special_attack");
        // Each trigger is reset one frame after it is set, so an unconsumed trigger cannot fire on
        // a later transition.
        yield return null;
        ravenANimator.ResetTrigger("special_attack");

        // Runs in parallel. With the defaults the hit lands at about 0.3 + one frame + 2.5 = 2.8
        // s, before the 3 s animationLength wait ends.
        StartCoroutine(GetHit());

        yield return new WaitForSeconds(animationLength);
        tacticRavenAnimator.SetTrigger("run");
        tacticRavenMovementAnimator.SetTrigger("Run");
        yield return null;
        tacticRavenAnimator.ResetTrigger("run");
        tacticRavenMovementAnimator.ResetTrigger("Run");
        TurnSpecialAttackMode(false);
        ravenANimator.SetTrigger("idle");
        yield return null;
        ravenANimator.ResetTrigger("idle");
        yield return new WaitForSeconds(runningDuration);
        tacticRavenAnimator.SetTrigger("idle");
        yield return null;
        tacticRavenAnimator.ResetTrigger("idle");
    }
    IEnumerator GetHit()
    {
        yield return new WaitForSeconds(getHitDelay);
        demonKnight.SetTrigger("GetHit");
    }
    /// <summary>
    /// Sets the canvas and the special camera to opposite states, so only one is active.
    /// </summary>
    void TurnSpecialAttackMode(bool on)
    {
        uiCanvas.gameObject.SetActive(!on);
        specialCamera.gameObject.SetActive(on);
    }
}
