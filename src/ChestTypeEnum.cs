using UnityEngine;

/// <summary>
/// Chest kinds by contents; values run from BossCharacterChest 0 to TrophyChest 7.
/// </summary>
public enum ChestTypeEnum { 
	BossCharacterChest,
	NormalCharacterChest,
	BossEquipmentChest,
	NormalEquipmentChest,
	SoftCurrency1Chest,
	SoftCurrency2Chest,
	HardCurrencyChest,
    TrophyChest
}
