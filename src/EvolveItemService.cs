/*
 * Sends item evolution requests to the backend and answers locally whether a player item can
 * evolve. EvolveItem stores one success and one fail callback in fields, and the completion
 * handler calls the matching one and then clears it. The static helpers read the player's
 * equipment and soft currency to check materials and coins, and walk an item's chain of next
 * evolutions.
 */
using System.Collections.Generic;
using System;

public class EvolveItemService : ApiHandleService<EvolveItemService>
{
	private Action<PlayerRO> evolveItemSuccessCallback;
	private Action<string> evolveItemFailCallback;

	public void EvolveItem(string iuid, Action<PlayerRO> successCallback, Action<string> failCallback)
	{        
        this.evolveItemSuccessCallback = successCallback;
        this.evolveItemFailCallback = failCallback;
        APIEvolveItem evolveItem = new APIEvolveItem(iuid, OnEvolveItemCompleted);
        Singleton<NetworkManager>.Instance.Send(evolveItem, false);
	}

    private void OnEvolveItemCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
    {
        switch(result)
        {
            case APIRequestClass.BackendResult.Success:
                // A success reply without data goes to the fail callback with a fixed message
                // instead of the success path.
                if (resultData != null)
                {
                    if (this.evolveItemSuccessCallback != null)
                    {
						this.evolveItemSuccessCallback(PlayerRO.Parse(resultData));
                        this.evolveItemSuccessCallback = null;
                    }
                }
                else
                {
                    ConsoleLog.LogError("OnEvolveItemCompleted[ProcessingFail] > result data is empty");

                    if (this.evolveItemFailCallback != null)
                    {
                        this.evolveItemFailCallback("Result data is empty");
                        this.evolveItemFailCallback = null;
                    }
                }
                break;
            case APIRequestClass.BackendResult.Fail:
            // Any result other than Success reaches the fail callback with the raw reply text.
            default:
                ConsoleLog.LogError("OnEvolveItemCompleted[Fail] > " + resultData);
                if (this.evolveItemFailCallback != null)
                {
                    this.evolveItemFailCallback(resultData);
                    this.evolveItemFailCallback = null;
                }
                break;
        }
    }

	public static bool HaveAllRequireMaterials(PlayerItemRO playerItem)
	{
		// Every material must pass; the first missing one returns false, and an empty list counts
		// as having everything.
		List<MaterialRequireVO> requiredMaterials = playerItem.itemInfo.RequiredMaterial;
		foreach (MaterialRequireVO requiredMaterial in requiredMaterials)
		{
			if (!HaveRequireMaterials(playerItem.itemInfo.id, requiredMaterial))
			{
				return false;
			}
		}
		return true;
	}

	public static int CountCollectedMaterials(string itemInfoId, MaterialRequireVO requiredMaterial)
	{
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		string requireMaterialId = requiredMaterial.id;
		int numCollectedMaterials = 0;
		// Each matching equipment stack adds its Amount; entries without item info are skipped.
		List<PlayerEquipmentRO> collectedMaterials = player.equipments.FindAll((PlayerEquipmentRO item) => {
			return (item.itemInfo != null && item.itemInfo.id == requireMaterialId);
		});
		foreach (PlayerEquipmentRO collectedMaterial in collectedMaterials)
		{
			numCollectedMaterials += collectedMaterial.Amount;
		}
		// When the material has the same id as the item being evolved, one unit is taken off.
		// Example: stacks of that id with amounts 2 and 1 give 3, reduced to 2 here.
		if (itemInfoId.Equals(requireMaterialId))
		{
			numCollectedMaterials--;
		}
		return numCollectedMaterials;
	}

	public static bool HaveRequireMaterials(string itemInfoId, MaterialRequireVO requiredMaterial)
	{
		int requiredAmount = requiredMaterial.amt;

		int numCollectedMaterials = CountCollectedMaterials(itemInfoId, requiredMaterial);
		return numCollectedMaterials >= requiredAmount;
	}

	public static bool HaveEnoughSoftCurrency(PlayerItemRO playerItem)
	{
		// Equal amounts are enough: cost and balance of the first soft currency may match.
		return playerItem.itemInfo.sc1_required_for_evolution <= Singleton<BalanceService>.Instance.GetSoftCurrency1();
	}

	public static bool HaveAllRequireMaterialsAndCoins(PlayerItemRO playerItem)
	{
		return HaveAllRequireMaterials(playerItem) && HaveEnoughSoftCurrency(playerItem);
	}

	public static PlayerItemRO GetLastEvolution(PlayerItemRO playerItem)
	{
		if (playerItem == null)
			return null;

		PlayerItemRO lastEvolve = null;
		// Stops when the chain ends in null or an item returns itself as its next; an item with no
		// next evolution returns itself.
		while (playerItem != null && playerItem != lastEvolve)
		{
			lastEvolve = playerItem;
			playerItem = playerItem.GetNextEvolution();
		}
		return lastEvolve;
	}

	public static ItemInfoVO GetLastEvolution(ItemInfoVO itemInfo)
	{
		if (itemInfo == null)
			return null;

		// Same walk over item info, stopping when NextEvolution is null or equals the current
		// info.
		ItemInfoVO lastEvolve = null;
		while (itemInfo != null && itemInfo != lastEvolve)
		{
			lastEvolve = itemInfo;
			itemInfo = itemInfo.NextEvolution;
		}
		return lastEvolve;
	}

    public static bool HaveNextEvolution(PlayerItemRO playerItem)
    {
        return HaveNextEvolution(playerItem.itemInfo);
    }

    public static bool HaveNextEvolution(ItemInfoVO itemInfo)
    {
        // itemInfo is not checked for null here; only a non-empty next_evolution id counts as
        // having a next evolution.
        return !string.IsNullOrEmpty(itemInfo.next_evolution);
    }
}
