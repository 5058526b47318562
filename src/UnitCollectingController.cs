/*
 * Lets the unit on the same object pick up collectible units it touches. Awake finds the unit, and
 * Init provides the pickup effect prefab and its parent. A trigger hit collects the other unit
 * only if it is the locked target or belongs to no wave, and only if it is not yet collected. It
 * then spawns the effect at the item's position.
 */
using UnityEngine;

public class UnitCollectingController : MonoBehaviour
{
    private BaseCharacterUnit characterUnit;
    private IAttackable attacker;
    private SelfDestroy pickupFx;
    private Transform fxContainer;

    private void Awake()
    {
        characterUnit = gameObject.GetComponent<BaseCharacterUnit>();
        // Without a BaseCharacterUnit, attacker is null, and only non-wave collectibles can be
        // picked up.
        attacker = characterUnit;
    }

    public void Init(SelfDestroy pickupFx, Transform fxContainer)
    {
        this.pickupFx = pickupFx;
        this.fxContainer = fxContainer;
    }

    private void OnTriggerEnter(Collider other)
    {
        BaseGameUnit otherUnit = other.gameObject.GetComponent<BaseGameUnit>();
        if (otherUnit != null)
        {
            if (otherUnit is ICollectible)
            {
                TakeAction(otherUnit);
            }
        }
    }

    private void TakeAction(BaseGameUnit otherUnit)
    {
        BaseGameUnit lockedTarget = null;
        if (attacker != null)
        {
            lockedTarget = attacker.GetLockedTargetUnit();
        }

        // is traveling towards current target or this target is not in any wave
        if (otherUnit == lockedTarget || !otherUnit.IsWaveMember)
        {
            ICollectible collectible = otherUnit as ICollectible;

            // IsCollected stops repeated triggers from collecting the same item twice.
            if (collectible != null && !collectible.IsCollected())
            {
                collectible.AddToCharacter(characterUnit);
                PlayFx(otherUnit.transform.position);
            }
        }
    }

    private void PlayFx(Vector3 pos)
    {
        // No effect plays until Init supplies a prefab.
        if (pickupFx != null)
        {
            SelfDestroy clone = Util.CreatePrefab<SelfDestroy>(pickupFx, fxContainer, true);
            clone.transform.position = pos;
        }
    }
}
