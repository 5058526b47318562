using UnityEngine;

/// <summary>
/// Marks a helper character above its unit until the unit dies.
/// </summary>
public class HelperIconIndicator : MonoBehaviour
{
	private PlayerCharacterUnit unit;

	public void Init(GameplayManager gameplay, PlayerCharacterUnit unit)
	{
		this.unit = unit;
		unit.OnDead += OnUnitDead;
		gameObject.SetActive(!unit.IsDead);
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
		gameObject.SetActive(false);
	}
}
