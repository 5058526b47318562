/*
 * Listens to the fight resolver and, when the state turns to FightingEnded, walks the units of the
 * current wave. Each collectible unit without slots fades out through its DissolveEffect, and each
 * of its ParticleFadingEffect components lerps to black. Registration is limited to collectibles
 * before it is passed to the base spawner.
 */
using UnityEngine;

/// <summary>
/// Plays the collectible dissolve effect (black) on free collectibles of the current wave when the fight is won
/// </summary>
public class CollectibleDissolver : BaseEffectSpawner
{
    public FightResolver fightResolver;
    public WavesController waveController;

    private void Awake()
    {
        // Subscribing in Awake means fightResolver must already be assigned; OnDestroy removes the
        // same handler.
        this.fightResolver.OnFightStateChanging += OnFightStateChanging;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.fightResolver.OnFightStateChanging -= OnFightStateChanging;
    }

    public override void Register(BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects)
    {
        if (unit is ICollectible)
        {
            base.Register(unit, unitComponentEffects);
        }
    }

    private void OnFightStateChanging(FightResolver sender, FightingStateEnum newState, FightingStateEnum oldState)
    {
        // Only a change into FightingEnded triggers the dissolve; the old state is ignored.
        if (newState == FightingStateEnum.FightingEnded)
        {
            DoDissolve();
        }
    }

    private void DoDissolve()
    {
        BaseWave currentWave = this.waveController.GetCurrentWave();

        // A missing wave or unit list leaves nothing to dissolve.
        if (currentWave != null)
        {
            if (currentWave.waveUnits != null)
            {
                foreach (BaseGameUnit unit in currentWave.waveUnits)
                {
                    DoDissolve(unit);
                }
            }
        }
    }

    private void DoDissolve(BaseGameUnit unit)
    {
        if (unit != null && unit is ICollectible)
        {
            bool isInSlot = unit.hasSlots; // For the moment we are only play dissolve effect on free ones
            if (!isInSlot)
            {
                // Either component may be absent, and each is applied only when found, so a unit
                // can fade without particles or the reverse.
                DissolveEffect dissolveEffect = unit.GetComponent<DissolveEffect>();

                if (dissolveEffect != null)
                {
                    dissolveEffect.FadeOut();
                }

                ParticleFadingEffect[] particleFadingEffects = unit.GetComponents<ParticleFadingEffect>();

                if (particleFadingEffects != null && particleFadingEffects.Length > 0)
                {
                    foreach (ParticleFadingEffect particleFadingEffect in particleFadingEffects)
                    {
                        particleFadingEffect.LerpColorTo(Color.black);
                    }
                }
            }
        }
    }
}
