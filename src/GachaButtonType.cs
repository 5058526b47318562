/*
 * Distinguishes the gacha button that draws once from the one drawing several.
 */
using UnityEngine;

public enum GachaButtonType
{
    Single,
    Multiple
}
