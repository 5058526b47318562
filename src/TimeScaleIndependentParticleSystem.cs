/*
 * Advances the assigned particle system by hand each frame using the deltaTime from
 * TimeScaleIndependentUpdate. It includes children and never restarts the system.
 */
using UnityEngine;

public class TimeScaleIndependentParticleSystem : TimeScaleIndependentUpdate
{
    public ParticleSystem particleSystem;

    protected override void Update()
    {
        base.Update();

        particleSystem.Simulate(deltaTime, true, false);
    }
}
