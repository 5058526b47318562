/*
 * Base class for unit death presentation. PlayDieFeedback stores the unit, the effect spawner and
 * the sound controller, then starts the subclass coroutine without waiting for it.
 * CreateDyingEffect spawns the optional die effect prefab.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseUnitDieFeedback : MonoBehaviour
{

    public float delayAfterDieAnimation;
    public GameObject dieEffect;
    protected DeadEffectSpawner effectSpawner;
    protected BaseCharacterUnit unit;
    protected GameplaySoundController gameplaySoundController;
    public void PlayDieFeedback(BaseCharacterUnit unit, DeadEffectSpawner effectSpawner, GameplaySoundController gameplaySoundController)
    {
        this.unit = unit;
        this.effectSpawner = effectSpawner;
        this.gameplaySoundController = gameplaySoundController;
        // The coroutine runs on this component, so Unity stops it if this object is deactivated or
        // destroyed.
        StartCoroutine(PlayDieFeedbackCoroutine());
    }
    protected abstract IEnumerator PlayDieFeedbackCoroutine();

    protected void CreateDyingEffect()
    {
        if (dieEffect != null)
        {
            GameObject effectObject = Instantiate(dieEffect);
            CastSpellEffect effect = effectObject.GetComponent<CastSpellEffect>();
            if (effect != null)
            {
                // The effect's coroutine is also hosted here, so it ends together with this
                // component.
                StartCoroutine(effect.PlayEffect());
            }
            // The effect is placed at this component's position, not at the unit's transform.
            effectObject.transform.localPosition = transform.position;
        }
    }
}
