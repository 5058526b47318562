/*
 * Scales attack power by a multiplier chosen from the attacking player's current combo count. The
 * multipliers come from a comma-separated config string that is parsed on first use into a static
 * list shared by every instance. The combo count indexes that list, and counts past its end use
 * the last entry. The product is truncated to int. IsExpired always returns false, so the modifier
 * never lapses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Attack Modifier for increasing attack power when combo increasing
/// </summary>
public class ComboAttackModifier : AttackModifier
{
	/// <summary>
	/// Built lazily by the first GetMultiplier call; nothing in this class resets it, so config
	/// changes after that call are not picked up.
	/// </summary>
	private static List<float> comboMultiplier;
	/*************************************
	 *  Public methods
	 ************************************/
	public override int GetModifiedAttackPower(int attackPower, IAttackable attacker, IDestructible defender, bool isDiretHit)
    {
        PlayerCharacterUnit playerUnit = attacker as PlayerCharacterUnit;
		float multiplier = GetMultiplier(playerUnit.ComboCount);
		ConsoleLog.Log("ComboModifier[" + playerUnit.ComboCount + "]:" + attackPower + "->" + (int)(multiplier * attackPower));
		return (int)(multiplier * attackPower);
	}

    public override bool IsExpired()
    {
        return false;
    }

	/*************************************
	 *  Private methods
	 ************************************/
	private float GetMultiplier(int comboCount)
	{
		if (comboMultiplier == null)
		{
			string multiplier = GameConfig.Instance.ComboDamageModifier;			
			string[] words = multiplier.Split (new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            List<float> floatMultiplier = new List<float>();
            float toFloat = 1f;
			foreach (string w in words)
			{
				if(!float.TryParse(w, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out toFloat))
				{
					ConsoleLog.LogWarning("Invalid ComboMultiplier:" + w);
				}
				// A token that fails to parse is still added, with the value TryParse leaves in
				// toFloat, which is 0, so list positions stay aligned with combo counts.
				floatMultiplier.Add(toFloat);
			}
			comboMultiplier = floatMultiplier;

		}
		// Clamps to the last entry: with "1,1.1,1.2" and combo 5 the index becomes 2, so attack
		// 100 becomes 120.
		if (comboCount >= comboMultiplier.Count)
		{
			comboCount = comboMultiplier.Count - 1;
		}
		return comboMultiplier[comboCount];
	}
}
