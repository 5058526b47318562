using System.Collections;
using UnityEngine;

/// <summary>
/// An object that a MixPool hands out and takes back.
/// </summary>
public class PoolEntry : MonoBehaviour
{
	[HideInInspector]
	public MixPool pool;
	[HideInInspector]
	public PoolEntry prefab;

	/// <summary>
	/// Goes back to its pool after the delay in seconds; without a pool it is destroyed.
	/// </summary>
	public void ReleaseToPool(float delay)
	{
		StartCoroutine(ReleaseRoutine(delay));
	}

	private IEnumerator ReleaseRoutine(float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		if (pool != null)
		{
			pool.Release(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
