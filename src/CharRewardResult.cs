/*
 * Plain public fields with no checks; callers set and read them directly.
 */
using System;
using UnityEngine;

[Obsolete]
public class CharRewardResult
{
    public string charID;
    public bool isNew;
    public Rarity rarity;
}
