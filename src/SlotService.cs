/*
 * Sends team-slot unlock requests, paid with coins or with gems, and a coin-for-gem currency
 * exchange to the server. Each reply updates the stored slot count and the currency balances from
 * the returned JSON. GetCharacterSlotState turns config values, the user's level and balances, and
 * the team size into one state for a slot. Each public request call stores its callbacks on the
 * shared instance. Every reply handler ends with RunCallback(result) whatever the outcome.
 */
using UnityEngine;

public class SlotService : ApiHandleService<SlotService>
{
    public enum SlotState
    {
        LevelRequired,
        CoinsRequiredEnoughGems,
        CoinsRequiredNotEnoughGems,
        IsEmpty,
        CanBuy,
        HasCharacter,
        CanBuyGems
    }

    #region Initialization

    /// <summary>
    /// Normal unlock. Both unlock calls share OnAddTeamSLotReceived, so their replies are handled
    /// the same way.
    /// </summary>
    public static void AddTeamSlot(System.Action[] callback)
    {
        Instance.requestCallbacks = callback;
        APIRequestClass.ServiceCallbackAction callback1 = Instance.OnAddTeamSLotReceived;

        APIAddTeamSlot renameCharacter = new APIAddTeamSlot(callback1);
        NetworkManager.Instance.Send(renameCharacter);
    }

    public static void AddTeamSlotPremium(System.Action[] callback)
    {
        Instance.requestCallbacks = callback;
        APIRequestClass.ServiceCallbackAction callback1 = Instance.OnAddTeamSLotReceived;

        APIAddTeamSlotPremium addNewCharacter = new APIAddTeamSlotPremium(callback1);
        NetworkManager.Instance.Send(addNewCharacter);
    }

    /// <summary>
    /// The callbacks of the most recent request call replace any stored earlier, because they all
    /// share one field on the instance.
    /// </summary>
    public static void ExchangeCurrency(int upgradeCostSC1, System.Action[] callback)
    {
        Instance.requestCallbacks = callback;
        APIRequestClass.ServiceCallbackAction callback1 = Instance.OnCurrencyExchanged;

        APIExchangeCurrency exchangeCurrency = new APIExchangeCurrency("hard_currency", upgradeCostSC1, callback1);
        NetworkManager.Instance.Send(exchangeCurrency);
    }


    /// <summary>
    /// Only a Success reply changes local data, and the callbacks run for every result.
    /// </summary>
    void OnAddTeamSLotReceived(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
    {
        switch (result)
        {

            case APIRequestClass.BackendResult.Success:
                UpdateSlot(resultData);
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.Log("DoCallback >> Fail to upgarde TeamSlot result" + resultData);
                break;

            case APIRequestClass.BackendResult.Warning:
                ConsoleLog.Log("DoCallback >> Warning to upgarde TeamSlot result" + resultData);
                break;
        }
        RunCallback(result);

    }

    /// <summary>
    /// Takes the new slot count from user.team_slots and updates each balance the reply contains,
    /// leaving missing currencies untouched.
    /// </summary>
    public void UpdateSlot(string result)
    {
        LitJson.JsonData list = LitJson.JsonMapper.ToObject(result);

        UserService.teamSlots = int.Parse(list["user"]["team_slots"].ToString());

        if (list.Keys.Contains("balance") && list["balance"] != null)
        {
            if (list["balance"].Keys.Contains("soft_currency1"))
            {
                BaseUserService.UpdateCurrency("soft_currency1", int.Parse(list["balance"]["soft_currency1"].ToString()), "teamslot", "standard");
                ConsoleLog.Log("SlotService >> soft_currency1 whave upgrated  upto " + list["balance"]["soft_currency1"]);
            }
            if (list["balance"].Keys.Contains("hard_currency"))
            {
                BaseUserService.UpdateCurrency("hard_currency", int.Parse(list["balance"]["hard_currency"].ToString()), "teamslot", "standard");
                ConsoleLog.Log("SlotService >> hard_currency have upgrated upto " + list["balance"]["hard_currency"]);
            }
        }

    }

    /// <summary>
    /// On success, only hard_currency is read back, and only when both the balance object and that
    /// key are present.
    /// </summary>
    void OnCurrencyExchanged(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
    {
        switch (result)
        {
            case APIRequestClass.BackendResult.Success:
				LitJson.JsonData userData = LitJson.JsonMapper.ToObject(resultData);
				
				if (userData.Keys.Contains("balance") && userData["balance"].Keys.Contains("hard_currency"))
				{
					BaseUserService.UpdateCurrency("hard_currency", (int)userData["balance"]["hard_currency"], "coinexchange", "standard");
				}
				
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.Log("DoCallback >> Fail to upgarde TeamSlot result" + resultData);
                break;

            case APIRequestClass.BackendResult.Warning:
                ConsoleLog.Log("DoCallback >> Warning to upgarde TeamSlot result" + resultData);
                break;
        }
        RunCallback(result);

    }

    /// <summary>
    /// slotNumber is zero-based, while config keys use one-based numbers. For example, slotNumber 2
    /// reads TEAM_SLOT_3_UNLOCKS_AT_LEVEL.
    /// </summary>
    public SlotState GetCharacterSlotState(int slotNumber, int amountOfTeammates)
    {
        SlotState slotState = SlotState.IsEmpty;

        int userLevel = UserService.Instance.GetUserLevelVOByExp(UserService.Instance.Exp).user_level;
        int? unlockLevel = GameConfig.Instance.GetGameConfigInt("TEAM_SLOT_" + (slotNumber + 1) + "_UNLOCKS_AT_LEVEL");
        int? unlockGameCoins = GameConfig.Instance.GetGameConfigInt("TEAM_SLOT_" + (slotNumber + 1) + "_UNLOCKS_NORMALLY_SC1_PRICE");
        int? unlockEarlyPrice = GameConfig.Instance.GetGameConfigInt("TEAM_SLOT_" + (slotNumber + 1) + "_UNLOCK_EARLY_PRICE");

        ConsoleLog.Log("slot#" + (slotNumber + 1) + " required level - " + unlockLevel + ", and coins required - " + unlockGameCoins);

        // A missing config value never blocks. Each flag that reads a null config value is false,
        // so no level or coin shortfall is reported and no early purchase is offered.
        bool doesLevelNotSuffice = unlockLevel != null && unlockLevel != null && userLevel < unlockLevel.Value;
        bool canBuyEarly = unlockEarlyPrice != null && unlockEarlyPrice != null && BaseUserService.GetCurrency("hard_currency") >= unlockEarlyPrice.Value;
        bool doesMoneyNotSuffice = unlockGameCoins != null && unlockGameCoins != null && BaseUserService.GetCurrency("soft_currency1") < unlockGameCoins.Value;
        // The gem price for the coin cost comes from the exchange service. With no coin price it
        // is 0, so canBuyGems is then always true.
        int hardCurrencyPrice = unlockGameCoins != null ? ApiHandleService<ExchangeCurrencyService>.Instance.CalculateHardCurrencyPrice(unlockGameCoins.Value, "sc1", "hc1") : 0;
        bool canBuyGems = true && BaseUserService.GetCurrency("hard_currency") >= hardCurrencyPrice;
        // The slot holds a character when the team already has at least slotNumber + 1 members.
        bool hasCharacter = amountOfTeammates >= slotNumber + 1;
        // Slots with an index at or above the unlocked count are locked. For example, with
        // teamSlots 2, slotNumber 2 is locked because 3 > 2.
        bool isLocked = slotNumber + 1 > UserService.teamSlots;


        // Checks run in priority order. Example: a locked slot, level 5 against an unlock level of
        // 8, and 30 gems against an early price of 20 gives CanBuyGems. With 10 gems the same slot
        // gives LevelRequired.
        if (isLocked && doesLevelNotSuffice && canBuyEarly)
        {
            slotState = SlotState.CanBuyGems;
        }
        else if (isLocked && doesLevelNotSuffice)
        {
            slotState = SlotState.LevelRequired;
        }
        else if (isLocked && doesMoneyNotSuffice && canBuyGems)
        {
            slotState = SlotState.CoinsRequiredEnoughGems;
        }
        else if (isLocked && doesMoneyNotSuffice)
        {
            slotState = SlotState.CoinsRequiredNotEnoughGems;
        }
        else if (isLocked)
        {
            slotState = SlotState.CanBuy;
        }
        else if (hasCharacter)
        {
            slotState = SlotState.HasCharacter;
        }

        return slotState;

    }
    #endregion



}
