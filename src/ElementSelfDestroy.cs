using UnityEngine;

/// <summary>
/// Inspector pairing of an element with the SelfDestroy prefab used for it.
/// </summary>
[System.Serializable]
public struct ElementSelfDestroy {
    public ElementalTypes element;
    public SelfDestroy prefab;
}
