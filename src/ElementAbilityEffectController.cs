/*
 * Subscribes to the element ability event of character units that have one. On each use it picks
 * the prefab set for the sender's element and spawns it above the target slot after a random wait,
 * parented under effectContainer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the element ability effect above the target slot after a random delay
/// </summary>
public class ElementAbilityEffectController : BaseEffectSpawner
{
    public ElementSelfDestroy[] elementPrefabs;
    public float maxDelay = 0.3f;
    public float offsetY = 1;

    public override void Register(BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects)
    {
        BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;

        if (characterUnit != null && characterUnit.ElementAbility != null)
        {
            characterUnit.OnElementAbility += OnElementAbility;

            base.Register(unit, unitComponentEffects);
        }
    }

    protected override void OnUnitDestroy(BaseGameUnit unit)
    {
        BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;

        // Reverses the subscription made in Register.
        characterUnit.OnElementAbility -= OnElementAbility;

        base.OnUnitDestroy(unit);
    }

    private void OnElementAbility(BaseCharacterUnit sender, UnitSlot target, List<UnitSlot> affectedSlots)
    {
        SelfDestroy prefab = GetPrefab(sender);

        // If the element has no prefab or there is no target slot, no effect is shown.
        if (prefab == null || target == null)
        {
            return;
        }

        StartCoroutine(PlayEffectWithRandomDelay(target.transform.position, prefab));
    }

    private SelfDestroy GetPrefab(BaseCharacterUnit unit)
    {
        ElementalTypes element = unit.Element;

        // The first entry whose element matches is used, and later entries for the same element
        // are ignored.
        foreach (ElementSelfDestroy elementDestroy in elementPrefabs)
        {
            if (elementDestroy.element == element)
            {
                return elementDestroy.prefab;
            }
        }

        return null;
    }

    private IEnumerator PlayEffectWithRandomDelay(Vector3 targetPosition, SelfDestroy prefab)
    {
        float delay = Util.GetRandomRange(0, maxDelay);

        // With maxDelay 0.3 the wait lies between 0 and 0.3 seconds, so abilities used together
        // start at staggered times.
        yield return new WaitForSeconds(delay);

        SelfDestroy fxObj = Util.CreatePrefab<SelfDestroy>(prefab, effectContainer.transform, false);
        // targetPosition is a copy of the slot position, so raising it leaves the slot unchanged;
        // with offsetY 1, a slot at y 2 gets the effect at y 3.
        targetPosition.y += offsetY;
        fxObj.transform.position = targetPosition;
    }
}
