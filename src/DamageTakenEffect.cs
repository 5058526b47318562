using UnityEngine;

/// <summary>
/// Flash on a unit that loses health: each hit restarts a flash of flashDuration seconds.
/// </summary>
public class DamageTakenEffect : MonoBehaviour
{
	public float flashDuration = 0.2f;

	private BaseCharacterUnit unit;
	private float flashTimeLeft;

	public bool IsFlashing
	{
		get { return flashTimeLeft > 0f; }
	}

	void Start()
	{
		unit = GetComponent<BaseCharacterUnit>();
		if (unit != null)
		{
			unit.OnHPChanged += OnHPChanged;
		}
	}

	void OnDestroy()
	{
		if (unit != null)
		{
			unit.OnHPChanged -= OnHPChanged;
		}
	}

	void OnHPChanged(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec)
	{
		if (newHP < oldHP)
		{
			flashTimeLeft = flashDuration;
		}
	}

	void Update()
	{
		if (flashTimeLeft > 0f)
		{
			flashTimeLeft -= Time.deltaTime;
		}
	}
}
