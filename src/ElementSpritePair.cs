/*
 * Pairs an element with a sprite and an effect object; two static lookups scan a configured array
 * and return the first matching entry's sprite or effect, or null.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity edit and save these entries as inspector arrays.
/// </summary>
[System.Serializable]
public class ElementSpritePair
{
    public ElementalTypes element;
    public Sprite sprite;
    public GameObject elementEffect;

    public ElementSpritePair()
    {

    }

    public static Sprite GetSpriteByElement(ElementalTypes element, ElementSpritePair[] elementSpritePair)
    {
        foreach (ElementSpritePair esp in elementSpritePair)
        {
            // The first match wins, so later duplicates of an element are ignored.
            if (esp.element == element)
            {
                return esp.sprite;
            }
        }

        // Reached for an empty array or an element with no entry.
        return null;
    }

    public static GameObject GetElementEffect(ElementalTypes element, ElementSpritePair[] elementSpritePair)
    {
        foreach (ElementSpritePair esp in elementSpritePair)
        {
            if (esp.element == element)
            {
                return esp.elementEffect;
            }
        }

        return null;
    }
}
