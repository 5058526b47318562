/*
 * Reports the player's balance for a currency id and gives each currency id a display word. Start
 * fills a table that maps each id to a getter. Each getter reads the current player record through
 * the player service on every call, so balances are never stored here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BalanceService : Singleton<BalanceService>
{
    public Dictionary<String,Func<int>> currencies = new Dictionary<string, Func<int>>();

    void Start()
    {
        // The getters are registered in Start, so a GetBalance call made before Start has run
        // finds no key and returns 0.
        currencies.Add("soft_currency1", GetSoftCurrency1);
        currencies.Add("hard_currency", GetHardCurrency);
        currencies.Add("soft_currency2", GetSoftCurrency2);
    }

    public string GetCurrencyName(string currencyId)
    {
        switch (currencyId) 
        {
        case "soft_currency1":
            return Util.GetWord ("coins", "Coins");
        case "soft_currency2":
            return Util.GetWord ("fame", "Fame");
        case "hard_currency":
            return Util.GetWord ("gems", "Gems");
        default:
            // An unknown id yields an empty name rather than an error.
            return string.Empty;
        }

    }
    public int GetBalance(string currencyID)
    {
        int ret = 0;
        // A missing id logs a warning and returns 0, so a mistyped id reads as an empty balance
        // instead of failing.
        if (!currencies.ContainsKey(currencyID))
            ConsoleLog.LogWarningFormat("UpdateCurrency : Key {0} was not found on balance Dictionary", currencyID);
        else
        {
            ret = currencies[currencyID]();
        }
        return ret;
    }

    public int GetSoftCurrency1()
    {
        return ApiHandleService<PlayerService>.Instance.player.balance.SoftCurrency1;
    }
    public int GetSoftCurrency2()
    {
        return ApiHandleService<PlayerService>.Instance.player.balance.SoftCurrency2;
    }

    public int GetHardCurrency()
    {
        return ApiHandleService<PlayerService>.Instance.player.balance.HardCurrency;
    }
}
