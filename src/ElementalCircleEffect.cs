using UnityEngine;

/// <summary>
/// Element circle prefab drawn under a unit.
/// </summary>
public class ElementalCircleEffect : MonoBehaviour
{
}
