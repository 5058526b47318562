/*
 * Distinguishes the gacha button that draws once from the one drawing several.
 */
using UnityEngine;
using Proyek.Custom;

public enum GachaButtonType
{
    Single,
    Multiple
}
