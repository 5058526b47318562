/*
 * Prices soft-currency amounts in hard currency from CMS rate tables and sends the exchange to the
 * backend. ProcessExchangeRate groups the CMS hard_currency_exchange rows by hc_type, keeping CMS
 * order, and CalculateHardCurrencyPrice interpolates within one group, so it must run first.
 * ExchangeCurrency sends the request, and OnAPIExchangeGemsCallBack updates the player from the
 * reply before running the stored callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Soomla.Store;

public class ExchangeCurrencyService : ApiHandleService<ExchangeCurrencyService>
{
	#region CMS Data
	List<CurrencyExchangeProductVO> currencyExchangeProducts { get { return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.currency_product; } }
	
	public List<CurrencyExchangeProductVO> CurrencyExchangeProducts { get { return currencyExchangeProducts; } }
	
    Dictionary<string, List<HardCurrencyExchangeVO>> hardExchangeRate = new Dictionary<string, List<HardCurrencyExchangeVO>>();
    List<CurrencyExchangeVO> currencyExchangeList = new List<CurrencyExchangeVO>();

	public void ProcessExchangeRate()
	{
		// Cleared first so repeated calls don't duplicate rows; the pricing code treats each
		// group's first row as the lowest range and its last row as the highest.
		hardExchangeRate.Clear();
		List<HardCurrencyExchangeVO> tempData = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.hard_currency_exchange;
		if (tempData == null) return;
		for (int i = 0; i < tempData.Count; i++)
		{
			string currencyType = tempData[i].hc_type;
			if (!hardExchangeRate.ContainsKey(currencyType))
			{
				hardExchangeRate[currencyType] = new List<HardCurrencyExchangeVO>();
			}
			hardExchangeRate[currencyType].Add(tempData[i]);
		}
	}

	public void Clear()
	{
		hardExchangeRate.Clear();
		currencyExchangeList.Clear();
	}
	#endregion

	private string currentProductID = string.Empty;

	#region HardCurrency calculation
	public static void ExchangeCurrency(int upgradeCostSC1, string productID, Action[] callbacks)
	{
		// Static entry point that writes into the singleton, so its callbacks and product ID are
		// replaced on each call.
		ExchangeCurrencyService.Instance.requestCallbacks = callbacks;
		ExchangeCurrencyService.Instance.currentProductID = productID;
		APIExchangeCurrency request = new APIExchangeCurrency("soft_currency1", upgradeCostSC1, Instance.OnAPIExchangeGemsCallBack);
		NetworkManager.Instance.Send(request);
	}

	void OnAPIExchangeGemsCallBack(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		switch (backendResult)
		{
			case APIRequestClass.BackendResult.Success:
				PlayerService.Instance.player.UpdatePlayer(PlayerRO.Parse(backendResultData));
				break;
			case APIRequestClass.BackendResult.Fail:
				ConsoleLog.LogError("CMSGetAllConfig >> Fail");
				break;
		}
		currentProductID = string.Empty;
		RunCallback(backendResult);
	}

	public int CalculateHardCurrencyPrice(int amount, string type, string hcType = "hc1")
	{
		// Any amount of zero or below prices at 0.
		if (amount < 0)
		{
			ConsoleLog.LogError("Error: Amount can't be less than 0");
			return 0;
		}
		else if (amount == 0)
		{
			ConsoleLog.LogWarning("Warning: Amount shouldn't be 0");
			return 0;
		}
		if (!hardExchangeRate.ContainsKey(hcType))
		{
			ConsoleLog.LogError("Error: Hard Currency Type key doesn't exist in the Dictionary");
			return 0;
		}
		else if (amount <= hardExchangeRate[hcType][0].ranges)
		{
			ConsoleLog.LogWarning("Resources is less than the mininum value");
			return hardExchangeRate[hcType][0].hc_amount;
		}
		else if (amount > hardExchangeRate[hcType][hardExchangeRate[hcType].Count - 1].ranges)
		{
			ConsoleLog.LogWarning("Warning: Resources is over the correct values");
			return hardExchangeRate[hcType][hardExchangeRate[hcType].Count - 1].hc_amount;
		}
		for (int i = 1; i < hardExchangeRate[hcType].Count; i++)
		{
			// Uses the first row of matching type whose range covers the amount and interpolates
			// linearly from the row before. With ranges 100→1000 and hc 10→50, an amount of 550
			// gives 450 / 22.5 + 10 = 30. No matching type returns 0.
			if (type == hardExchangeRate[hcType][i].type && amount <= hardExchangeRate[hcType][i].ranges)
			{
				float currentAmount = amount;
				float minAmount = hardExchangeRate[hcType][i - 1].ranges;
				float maxAmount = hardExchangeRate[hcType][i].ranges;
				float minValue = hardExchangeRate[hcType][i - 1].hc_amount;
				float maxValue = hardExchangeRate[hcType][i].hc_amount;
				return Mathf.RoundToInt((currentAmount - minAmount) / ((maxAmount - minAmount) / (maxValue - minValue)) + minValue);
			}
		}
		return 0;
	}
	#endregion
}
