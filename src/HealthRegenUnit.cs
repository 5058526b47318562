/*
 * Collectible heal pickup. Init sets whether it belongs to a wave and its heal ratio. Collecting
 * it marks it collected, heals the character by GetHealAmount and destroys the pickup.
 * HealthRegenPrefab pairs a regen type with its prefab.
 */
using UnityEngine;

[System.Serializable]
public class HealthRegenPrefab
{
	public HealthRegenType regenType;
	public GameObject prefab;
}

public class HealthRegenUnit : BaseGameUnit, ICollectible
{
	private bool isCollected;
	private bool isWaveMember;
	private float healRatio = 1f;

	public override bool IsWaveMember
	{
		get { return isWaveMember; }
	}

	public bool IsCollected()
	{
		return isCollected;
	}

	public void Init(bool isWaveMember, float healRatio)
	{
		this.isWaveMember = isWaveMember;
		this.healRatio = healRatio;
	}

	public void AddToCharacter(BaseCharacterUnit character)
	{
		isCollected = true;
		int healAmount = GetHealAmount(character);
		character.HealthRegen(healAmount);

		Destroy(gameObject);
	}

	public int GetHealAmount(BaseCharacterUnit character)
	{
		int healAmount = 0;
		int finalHealAmount = (int)(healAmount * healRatio);
		return finalHealAmount;
	}
}
