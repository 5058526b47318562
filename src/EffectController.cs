/*
 * Adds every BaseEffectSpawner on this object to any spawners already listed and passes this
 * object to each as its effect container. It then forwards each unit registration to all spawners,
 * and each spawner decides whether the unit applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectController : MonoBehaviour
{
    private GameObject effectContainer;
    public GameObject blockAttackPrefab;

    public List<BaseEffectSpawner> effectSpawners = new List<BaseEffectSpawner>();

    private void Awake()
    {
        this.effectContainer = base.gameObject;
        this.effectSpawners.AddRange(GetComponents<BaseEffectSpawner>());
        foreach (BaseEffectSpawner effectSpawner in this.effectSpawners)
        {
            effectSpawner.Init(this.effectContainer);
        }
    }

    public void RegisterEffect(BaseCharacterUnit unit, params MonoBehaviour[] unitComponentEffects)
    {
        // During bot play registration is skipped, so no spawner sees the unit.
        if (TestGameplay.IsBotPlay) return;

        foreach (BaseEffectSpawner effectSpawner in this.effectSpawners)
        {
            effectSpawner.Register(unit, unitComponentEffects);
        }
    }
}
