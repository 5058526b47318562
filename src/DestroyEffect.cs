using UnityEngine;

/// <summary>
/// Destroys the effect it sits on when the unit it follows dies.
/// </summary>
public class DestroyEffect : MonoBehaviour
{
	public float destroyDelay = 0f;

	private BaseCharacterUnit unit;

	public void Init(BaseCharacterUnit unit)
	{
		this.unit = unit;
		unit.OnDead += OnUnitDead;
	}

	void OnDestroy()
	{
		if (unit != null)
		{
			unit.OnDead -= OnUnitDead;
		}
	}

	void OnUnitDead(BaseCharacterUnit sender)
	{
		unit.OnDead -= OnUnitDead;
		Destroy(gameObject, destroyDelay);
	}
}
