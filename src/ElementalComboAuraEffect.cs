using UnityEngine;

/// <summary>
/// Aura of a hero on a same-element combo: on while the combo count is above zero, its strength the
/// combo count.
/// </summary>
public class ElementalComboAuraEffect : MonoBehaviour
{
	private PlayerCharacterUnit unit;
	private int comboCount;

	public bool IsActive
	{
		get { return comboCount > 0; }
	}

	public int ComboCount
	{
		get { return comboCount; }
	}

	void Start()
	{
		unit = GetComponent<PlayerCharacterUnit>();
		if (unit != null)
		{
			unit.OnComboChanged += OnComboChanged;
		}
	}

	void OnDestroy()
	{
		if (unit != null)
		{
			unit.OnComboChanged -= OnComboChanged;
		}
	}

	void OnComboChanged(IComboChanged sender, int newComboCount, int oldComboCount)
	{
		comboCount = newComboCount;
	}
}
