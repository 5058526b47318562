using UnityEngine;

/// <summary>
/// Inspector pairing of an element with its TrailRenderer.
/// </summary>
[System.Serializable]
public struct ElementTrail {
    public ElementalTypes element;
    public TrailRenderer trail;
}
