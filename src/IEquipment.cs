/*
 * Owned equipment; OnTakeDamage maps incoming damage to an int result.
 */
using UnityEngine;

public interface IEquipment
{
    int OnTakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement);

    void SetOwner(BaseCharacterUnit owner);

    void UnEquip();
}
