using UnityEngine;

/// <summary>
/// Removes its own object destroyDelay seconds after it starts, so spawned effects clean up after
/// themselves.
/// </summary>
public class SelfDestroy : MonoBehaviour
{
	public float destroyDelay = 2f;

	void Start()
	{
		Destroy(gameObject, destroyDelay);
	}
}
