/*
 * Destroys a set of game objects once a character unit's die animation finishes, and unsubscribes
 * from that unit when this component is destroyed.
 */
using UnityEngine;

public class DestroyOnDead : MonoBehaviour
{
	private BaseCharacterUnit unit;

	private GameObject[] objectToDestroys;

	/// <summary>
	/// Null entries are skipped at destroy time; with a null unit, nothing is ever destroyed.
	/// </summary>
	public void Init(BaseCharacterUnit unit, params GameObject[] objectToDestroys)
	{
		this.unit = unit;
		if (unit != null)
		{
			unit.OnDieAnimationFinished += OnDead;
		}

		this.objectToDestroys = objectToDestroys;
	}

	void OnDestroy()
	{
		if (unit != null)
		{
			unit.OnDieAnimationFinished -= OnDead;

		}
	}

	private void OnDead(BaseCharacterUnit sender)
	{
		if (objectToDestroys != null)
		{
			foreach (var destroy in objectToDestroys)
			{
				if (destroy != null)
				{
					Destroy(destroy);
				}
			}

		}
	}
}
