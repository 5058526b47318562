/*
 * Plays a death: the dead animation and the dying effect start together, and the dead effect
 * spawns after delayAfterDieAnimation.
 */
using System.Collections;
using UnityEngine;

public class UnitDieFeedback :BaseUnitDieFeedback
{
    protected override IEnumerator PlayDieFeedbackCoroutine()
	{
        unit.animationController.PlayState(UnitAnimationStates.Dead);

        CreateDyingEffect();

        yield return new WaitForSeconds(delayAfterDieAnimation);
        effectSpawner.PlayDeadEffect(unit);
	}
}
