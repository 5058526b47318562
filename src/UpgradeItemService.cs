/*
 * Upgrades an item by consuming other items. UpgradeItem sends the request and hands the returned
 * player and bonus to a one-shot callback, while the static helpers preview the outcome locally.
 * The preview sums each material's experience worth, scaled by bonus rates, and turns that sum
 * into fractional levels along a linear scale up to max level. It applies the result to a clone,
 * so the real item is left unchanged. The soft-currency helpers price the upgrade at a fixed cost
 * per material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;

public class UpgradeItemService : ApiHandleService<UpgradeItemService>
{
	private Action<PlayerRO, int> upgradeItemSuccessCallback;
	private Action<string> upgradeItemFailCallback;

	public void UpgradeItem(string iuid, string[] iuids, Action<PlayerRO, int> successCallback, Action<string> failCallback)
	{
		upgradeItemSuccessCallback = successCallback;
		upgradeItemFailCallback = failCallback;
		APIUpgradeItem request = new APIUpgradeItem(iuid, iuids, OnUpgradeItemCompleted);
		NetworkManager.Instance.Send(request, false);
	}

	private void OnUpgradeItemCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		switch (result)
		{
			case APIRequestClass.BackendResult.Success:
				// A success with null data is treated as a failure.
				if (resultData != null)
				{
					APIUpgradeItem.UpgradeItemResult upgradeItemResult = JsonMapper.ToObject<APIUpgradeItem.UpgradeItemResult>(resultData);
					if (upgradeItemSuccessCallback != null)
					{
						upgradeItemSuccessCallback(upgradeItemResult.playerRO, upgradeItemResult.bonusUpgrade);
						// The callback is cleared after use, so a repeated completion cannot fire
						// it twice.
						upgradeItemSuccessCallback = null;
					}
				}
				else
				{
					ConsoleLog.LogError("OnUpgradeItemCompleted[ProcessingFail] > result data is empty");
					if (upgradeItemFailCallback != null)
					{
						upgradeItemFailCallback("Result data is empty");
						upgradeItemFailCallback = null;
					}
				}
				break;
			case APIRequestClass.BackendResult.Fail:
			default:
				ConsoleLog.LogError("OnUpgradeItemCompleted[Fail] > " + resultData);
				if (upgradeItemFailCallback != null)
				{
					upgradeItemFailCallback(resultData);
					upgradeItemFailCallback = null;
				}
				break;
		}
	}

	public static bool HaveEnoughSoftCurrency(PlayerItemRO playerItem, int materialAmount)
	{
		int requireSC = GetRequireSoftCurrency(playerItem, materialAmount);
		return requireSC <= BalanceService.Instance.GetSoftCurrency1();
	}

	public static int GetRequireSoftCurrency(PlayerItemRO playerItem, int materialAmount)
	{
		// The cost is linear in the material count: a cost of 50 per material with 4 materials
		// needs 200.
		int needSC = playerItem.itemInfo.sc1_cost_for_consuming * materialAmount;
		return needSC;
	}

	public static PlayerItemRO GetUpgradedItem(PlayerItemRO playerItem, List<PlayerItemRO> materials, bool cloneAsTemp = true)
	{
		// When there is nothing to add or the item is already maxed, the input item itself comes
		// back, not a clone.
		if (materials == null || materials.Count <= 0 || playerItem.level == playerItem.itemInfo.max_level)
		{
			return playerItem;
		}

		PlayerItemRO tempItem = playerItem;
		if (cloneAsTemp)
		{
			tempItem = playerItem.Clone();
			tempItem.iuid = null;
		}

		int totalAddedExpWorth = 0;
		foreach (PlayerItemRO material in materials)
		{
			var expWorth = CalculateWorthExp(tempItem, material);
			totalAddedExpWorth += expWorth;
		}

		// The clone was already made above, so the inner call is told not to clone again.
		tempItem = GetUpgradedItem(tempItem, totalAddedExpWorth, false);
		return tempItem;
	}

	public static PlayerItemRO GetUpgradedItem(PlayerItemRO playerItem, int expWorth, bool cloneAsTemp = true)
	{
		if (expWorth <= 0 || playerItem.level == playerItem.itemInfo.max_level)
		{
			return playerItem;
		}

		PlayerItemRO tempItem = playerItem;
		if (cloneAsTemp)
		{
			tempItem = playerItem.Clone();
			tempItem.iuid = null;
		}
		tempItem.ResetLevelDependedVariables();

		int currentLevel = tempItem.Level;
		int maxLevel = tempItem.itemInfo.max_level;
		float currentExp = tempItem.Exp;
		float requireExp = tempItem.RequireExpFloat;

		// Example: level 3, max level 10, 900 exp to max and 150 worth give 3 + 150/900*9 = 4.5.
		// That adds one whole level, and half of the level's requirement becomes exp.
		float finalLevel = GetLevelByExpWorth(expWorth, tempItem);
		int finalIntLevel = Mathf.FloorToInt(finalLevel) - currentLevel;
		float finalExp = finalLevel - Mathf.FloorToInt(finalLevel);
		// Update level, also check reaching max level
		tempItem.level += finalIntLevel;
		// requireExp was read before the level changed, so the fraction is measured against the
		// starting level's requirement.
		currentExp += finalExp * requireExp;

		// A carry past the requirement adds one more level.
		if (currentExp >= requireExp)
		{
			if (tempItem.level != null)
			{
				tempItem.level += 1;
			}
			currentExp -= requireExp;
		}
		tempItem.exp = Mathf.RoundToInt(currentExp);

		// Check maxed exp
		if (tempItem.exp == tempItem.RequireExp)
		{
			if (tempItem.level != null)
			{
				tempItem.level += 1;
			}
			tempItem.exp = 0;
		}


		// Check maxed level
		if (tempItem.level != null && tempItem.level >= maxLevel)
		{
			tempItem.level = maxLevel;
			tempItem.exp = 0;
		}
		tempItem.ResetLevelDependedVariables();

		return tempItem;
	}

	private static float GetLevelByExpWorth(int expWorth, PlayerItemRO tempItem)
	{
		// Levels advance evenly: exp_required_to_max_level is spread over max_level minus one
		// steps.
		return tempItem.Level + (float)expWorth / tempItem.itemInfo.exp_required_to_max_level * (tempItem.itemInfo.max_level - 1);
	}

	public static int CalculateWorthExp(PlayerItemRO playerItem, PlayerItemRO materialItem)
	{
		return Mathf.FloorToInt(materialItem.itemInfo.exp_worth * CalculateWorthExpRate(playerItem, materialItem));
	}

	public static float CalculateWorthExpRate(PlayerItemRO playerItem, PlayerItemRO materialItem)
	{
		// The multipliers stack. A max-level material of the same element as a character target
		// gives 2 * 1.5 = 3, so exp worth 100 becomes 300.
		float totalRate = 1;

		if (materialItem.Level == materialItem.itemInfo.max_level)
		{
			totalRate *= 2;
		}

		if (playerItem is PlayerCharacterRO && materialItem is PlayerCharacterRO)
		{
			PlayerCharacterRO characterItem = playerItem as PlayerCharacterRO;
			PlayerCharacterRO sameElementalCharacter = materialItem as PlayerCharacterRO;
			if (characterItem.characterInfo.elemental == sameElementalCharacter.characterInfo.elemental)
			{
				totalRate *= 1.5f;
			}
		}

		if (playerItem is PlayerEquipmentRO && materialItem is PlayerEquipmentRO)
		{
			PlayerEquipmentRO equipItem = playerItem as PlayerEquipmentRO;
			PlayerEquipmentRO sameTypeEquipment = materialItem as PlayerEquipmentRO;
			if (equipItem.equipmentInfo.item_type == sameTypeEquipment.equipmentInfo.item_type)
			{
				totalRate *= 1.5f;
			}
		}

		return totalRate;
	}
}
