/*
 * Spawns floating text when a registered unit's HP changes. Only units implementing IHealthChanged
 * are subscribed. Each change chooses a damage, critical, player-damage or heal prefab from the
 * sign of the change and the attack info. It then waits a random delay before placing the text at
 * the unit and setting its number. A change of zero shows the miss prefab instead.
 */
using System.Collections;
using UnityEngine;

public class HPChangedEffectSpawner : BaseEffectSpawner {
    public HPChangedTextEffect normalDamagePrefab;
    public HPChangedTextEffect criticalDamagePrefab;
    public HPChangedTextEffect playerDamagePrefab;
    public HPChangedTextEffect unitHealPrefab;
    public GameObject missPrefab;

    public float maxDelay = 0.3f;
    public float positionRange = 0.5f;

    public override void Register(BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects) {
        IHealthChanged healthChangedUnit = unit as IHealthChanged;
        if(healthChangedUnit != null) {
            healthChangedUnit.OnHPChanged += OnHPChanged;

            base.Register(unit, unitComponentEffects);
        }
    }

    protected override void OnUnitDestroy(BaseGameUnit unit) {
        IHealthChanged healthChangedUnit = unit as IHealthChanged;
        healthChangedUnit.OnHPChanged -= OnHPChanged;

        base.OnUnitDestroy(unit);
    }

    void OnHPChanged(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec) {
        BaseGameUnit unit = sender as BaseGameUnit;
        if(unit == null) {
            return;
        }

        // Flips the sign so that damage is positive: an originalChange of -12 shows 12 on a damage
        // prefab, and +5 gives -5 here and shows 5 on the heal prefab.
        int change = -originalChange;

        if(change > 0) {
            //there's an attack

            if(attackSpec.isCritical) {
                ShowEffectDelayed(unit, criticalDamagePrefab, change);

            }
            else if(unit is PlayerCharacterUnit) {
                ShowEffectDelayed(unit, playerDamagePrefab, change);

            }
            else {
                ShowEffectDelayed(unit, normalDamagePrefab, change);
            }
        }
        else if(change < 0) {
            ShowEffectDelayed(unit, unitHealPrefab, originalChange);
        }
        else {
            ShowMissEffect(unit);
        }

    }

    void ShowMissEffect(BaseGameUnit unit) {
        // Created at the default spawn position, then moved onto the unit.
        GameObject text = Instantiate(missPrefab, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
        text.transform.localPosition = unit.transform.position;
    }

    void  ShowEffectDelayed(BaseGameUnit unit, HPChangedTextEffect prefab, int hpChangedPoint){

        StartCoroutine(ShowEffectDelayedRoutineBody(unit, prefab, hpChangedPoint));
    }

    /// <summary>
    /// A random wait between 0 and maxDelay staggers numbers from hits that land at the same
    /// moment.
    /// </summary>
    IEnumerator ShowEffectDelayedRoutineBody(BaseGameUnit unit, HPChangedTextEffect prefab, int hpChangedPoint) {
        yield return new WaitForSeconds(GetRandomDelay());
        StartCoroutine(ShowEffect(unit, prefab, hpChangedPoint));
    }

    IEnumerator ShowEffect(BaseGameUnit unit, HPChangedTextEffect prefab, int hpChangedPoint) {
        GameObject damageNumber = Instantiate(prefab.gameObject, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
        // The text is moved to the unit's position after one frame, so it uses where the unit is
        // then.
        yield return null;
        damageNumber.transform.localPosition = unit.transform.position;

        HPChangedTextEffect particle = damageNumber.GetComponent<HPChangedTextEffect>();
        if(particle != null) {
            particle.Init(hpChangedPoint.ToString());
        }

    }

    float GetRandomDelay() {
        return Util.GetRandomRange(0f, maxDelay);
    }

    /// <summary>
    /// Offsets the point by a random vector scaled by positionRange and restores the original z, so
    /// the depth does not change.
    /// </summary>
    Vector3 GetRandomPosition(Vector3 originalPosition) {
        Vector3 randPos = originalPosition + Util.GetRandomVector3()* positionRange;
        randPos.z = originalPosition.z;

        return randPos;
    }
}
