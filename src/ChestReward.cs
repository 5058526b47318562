/*
 * Describes one chest reward rolled for a level: its chest type, either an item id or a currency
 * amount, and a display color worked out from the type. The parameterless constructor leaves the
 * color at its default instead of deriving it.
 */
using UnityEngine;

public class ChestReward {
	public ChestTypeEnum chestType;
	public ChestColor chestColor;
	public string rewardItemId;
	public int rewardAmount;

	public ChestReward(){
	}

	public ChestReward(ChestTypeEnum chestType, string rewardItemId, int rewardAmount){
		this.chestType = chestType;
		this.rewardItemId = rewardItemId;
		this.rewardAmount = rewardAmount;		
		chestColor = GetChestColorByType (chestType);
	}

	/// <summary>
	/// Currency and trophy chests are Bronze, normal character and equipment chests are Silver, and
	/// boss chests are Gold. Any type not listed here stays None.
	/// </summary>
	ChestColor GetChestColorByType(ChestTypeEnum chestType){
		ChestColor color = ChestColor.None;
		switch(chestType){
		case ChestTypeEnum.SoftCurrency1Chest:
		case ChestTypeEnum.SoftCurrency2Chest:
		case ChestTypeEnum.HardCurrencyChest:
		case ChestTypeEnum.TrophyChest:
			color = ChestColor.Bronze;
			break;
		case ChestTypeEnum.NormalCharacterChest:
		case ChestTypeEnum.NormalEquipmentChest:
			color = ChestColor.Silver;
			break;
		case ChestTypeEnum.BossCharacterChest:
		case ChestTypeEnum.BossEquipmentChest:
			color = ChestColor.Gold;
			break;
		}
		return color;
	}
}
