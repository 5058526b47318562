/*
 * Plays the cast animation, spawns the die effect, and after 1.5 scaled seconds hands the unit to
 * the dead-effect spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkElfDieFeedback : BaseUnitDieFeedback {

    protected override IEnumerator PlayDieFeedbackCoroutine() {
        unit.animationController.PlayState(UnitAnimationStates.Cast, false);
        CreateDyingEffect();
        yield return new WaitForSeconds(1.5f);
        effectSpawner.PlayDeadEffect(unit, false);
    }

}
