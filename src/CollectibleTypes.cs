/*
 * Defines the two pickup kinds: one raises attack, the other defense.
 */
using UnityEngine;

// Enum untuk jenis koleksi
public enum CollectibleTypes
{
    AttackIncrease,
    DefenseIncrease
}
