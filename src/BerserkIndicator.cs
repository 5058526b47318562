using UnityEngine;

/// <summary>
/// Marker prefab shown over a berserk opponent.
/// </summary>
public class BerserkIndicator : MonoBehaviour
{
}
