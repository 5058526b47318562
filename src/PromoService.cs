/*
 * Handles promo codes entered by the player and carrier promotions fetched for the device's mobile
 * operator. Promotions from a reply are merged into a dictionary keyed by promo_id and saved to a
 * local file. They stay there until a caller takes one with GetPendingReward and drops it with
 * RemoveRewardFromPending. As a loading operation, it reports done once the carrier request
 * finishes in any way, and it never reports an error.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

[RequireComponent(typeof(PromotionUIManager))]
public class PromoService : ApiHandleService<PromoService>, ILoadingOperation {
	private const string localSaveFile = "promoService";
	
	/// <summary>
	/// Holds the code only while its claim request is in flight; it is cleared after the reply.
	/// </summary>
	private string promoCode;

	public delegate void PromoCodeFailHandler (string failType);
	public delegate void PromoCodeSuccessHandler (AISPromoCodeReward reward);

	public event PromoCodeFailHandler FailPromoCode;
	public event PromoCodeSuccessHandler SuccessPromoCode;

	public bool HasPendingRewards
	{
		get{
			return pendingDisplayRewards != null && pendingDisplayRewards.Count > 0;
		}
	}

	/// <summary>
	/// Replaced by the saved copy on every GetCarrierSpecificPromo call; each change is written
	/// back to localSaveFile.
	/// </summary>
	private Dictionary<string, PromotionVO> pendingDisplayRewards = new Dictionary<string, PromotionVO>();

	private bool loadingDone;

	#region ILoadingOperation
	public bool IsLoadingDone()
	{
		return loadingDone;
	}

	/// <summary>
	/// A carrier promo that cannot be fetched does not stop loading.
	/// </summary>
	public Exception GetLoadingError()
	{
		return null;
	}

	public void StartLoading()
	{
		// Reset before the request, so IsLoadingDone stays false until
		// OnGetCarrierSpecificPromoCompleted runs.
		loadingDone = false;
		GetCarrierSpecificPromo();
	}
	#endregion

	public void SendPromoCode(string promoCode, Action[] callback){
		// Callbacks live on the shared Instance, so a second claim sent before the first reply
		// replaces them.
		Instance.requestCallbacks = callback;
		this.promoCode = promoCode;
        APIClaimPromoCode request = new APIClaimPromoCode(promoCode, Instance.OnPromoCodeSent);
		NetworkManager.Instance.Send(request);
	}
	
	public void OnPromoCodeSent(APIRequestClass.BackendResult result, string resultData, APIRequestClass request){
        switch (result) {
        case APIRequestClass.BackendResult.Success:
        {
            JsonData json = JsonMapper.ToObject(resultData);
            ConsoleLog.Log("Answer \n" + resultData);
            if(json.Keys.Contains("reward")){
				AISPromoCodeReward reward = JsonMapper.ToObject<AISPromoCodeReward>(json["reward"].ToJson());
				if(SuccessPromoCode != null){
					SuccessPromoCode(reward);
				}
			}

			//updates local balance
			if(json.Keys.Contains ("balance")){
				// The whole reply is parsed as a player record whenever it has a balance key.
				PlayerService.Instance.player.UpdatePlayer(PlayerRO.Parse(resultData));
			}

            break;
        }
        case APIRequestClass.BackendResult.Fail:
        {
            // Fail subscribers get the backend response code as text rather than the reply body.
            string failType = request.ResponseCode.ToString();
			if(FailPromoCode != null){
				FailPromoCode(failType);
			}
			break;
		}
		case APIRequestClass.BackendResult.Warning:
		{
            ConsoleLog.Log("DoCallback >> Fail to process promo code" + resultData);
			break;
		}
		}
		RunCallback(result);
		
		this.promoCode = null;
	}

	public PromotionVO GetPendingReward()
	{
		if(pendingDisplayRewards == null || pendingDisplayRewards.Count == 0)
		{
			return null;
		}

		// Returns whichever entry the dictionary enumerates first; that reward stays pending until
		// RemoveRewardFromPending is called.
		PromotionVO reward = pendingDisplayRewards.Values.First();
		return reward;
	}

	public void RemoveRewardFromPending(PromotionVO reward)
	{
		pendingDisplayRewards.Remove(reward.promo_id);
		// Passing null adds nothing; the call only writes the reduced dictionary to disk.
		SaveDisplayPendingRewards(null);
	}

	public int GetPendingAmount(string currencyID)
	{
		int pendingAmount = 0;
		// Sums ItemDataInt over the rewards for this currency. For example, two pending
		// hard_currency rewards worth 50 and 20 give 70.
		foreach(PromotionVO reward in pendingDisplayRewards.Values)
		{
			if(reward.item != currencyID)
			{
				continue;
			}

			pendingAmount += reward.ItemDataInt;
		}

		return pendingAmount;
	}

	public void GetCarrierSpecificPromo(){
		// Saved rewards are loaded first, so new promotions merge into them rather than replace
		// them.
		LoadDisplayPendingRewards();

		string operatorName = CellularOperator.GetOperatorName();
		// Without an operator name no request is sent. The completion handler runs with Success
		// and null data, which only marks loading done.
		if(string.IsNullOrEmpty(operatorName))
		{
			OnGetCarrierSpecificPromoCompleted(APIRequestClass.BackendResult.Success, null, null);
			return;
		}

		APIClaimPromotion request = new APIClaimPromotion(operatorName, OnGetCarrierSpecificPromoCompleted);
		NetworkManager.Instance.Send(request);
	}

	private void OnGetCarrierSpecificPromoCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		switch(result)
		{
			case APIRequestClass.BackendResult.Success:
				if(resultData != null)
				{
					try
					{
						APIClaimPromotion.CarrierSpecificPromoResult promoResult = JsonMapper.ToObject<APIClaimPromotion.CarrierSpecificPromoResult>(resultData);
						if(promoResult != null && promoResult.promotions != null)
						{
							// The hard currency balance is taken from the reply only when it
							// carries a promotions list.
							BaseUserService.Balance["hard_currency"] = promoResult.balance.hard_currency;
							SaveDisplayPendingRewards(promoResult.promotions);
						}
					}
					catch(Exception ex)
					{
						ConsoleLog.LogError("OnGetCarrierSpecificPromoCompleted[ProcessingFail] > " + ex.ToString());
					}
				}	
				break;
			case APIRequestClass.BackendResult.Fail:
				// Response code 450 is logged as a warning rather than an error.
				if(request != null && request.ResponseCode == 450)
				{
					ConsoleLog.LogWarning("OnGetCarrierSpecificPromoCompleted[450] > promotion not found");
				}
				else
				{
					ConsoleLog.LogError("OnGetCarrierSpecificPromoCompleted[Fail] > " + resultData);
				}
				break;
			case APIRequestClass.BackendResult.Warning:
				ConsoleLog.LogWarning("OnGetCarrierSpecificPromoCompleted[Warning] > " + resultData);
				break;
		}
		// Set for every outcome, so loading never waits on a failed promo request.
		loadingDone = true;
	}

	private void LoadDisplayPendingRewards()
	{
		try
		{
			// If loading throws, the field keeps its previous dictionary, because the assignment
			// never happens.
			pendingDisplayRewards = LocalDataService.Instance.LoadSerializableFromFile<Dictionary<string, PromotionVO>>(localSaveFile);
		}
		catch(Exception ex)
		{
			ConsoleLog.LogError("LoadDisplayPendingRewards[Fail] > " + ex.ToString());
		}

		if(pendingDisplayRewards == null)
		{
			pendingDisplayRewards = new Dictionary<string, PromotionVO>();
		}
	}

	private void SaveDisplayPendingRewards(List<PromotionVO> newRewards)
	{
		if(pendingDisplayRewards == null)
		{
			pendingDisplayRewards = new Dictionary<string, PromotionVO>();
		}

		if(newRewards != null && newRewards.Count > 0)
		{
			foreach(PromotionVO reward in newRewards)
			{
				// Invalid entries are dropped, and a promo_id that is already pending keeps its
				// existing entry, so repeated replies add no duplicates.
				if(!IsRewardValid(reward) || pendingDisplayRewards.ContainsKey(reward.promo_id))
				{
					continue;
				}
				pendingDisplayRewards.Add(reward.promo_id, reward);
			}	
		}

		// The file is written even when nothing was added.
		LocalDataService.Instance.SaveSerializableToFile(pendingDisplayRewards, localSaveFile);
	}

	private void ClearDisplayPendingRewards()
	{
		if(pendingDisplayRewards == null)
		{
			pendingDisplayRewards = new Dictionary<string, PromotionVO>();
		}

		// An already empty dictionary is not rewritten.
		if(pendingDisplayRewards.Count == 0)
		{
			return;
		}

		pendingDisplayRewards.Clear();
		LocalDataService.Instance.SaveSerializableToFile(pendingDisplayRewards, localSaveFile);
	}

	private bool IsRewardValid(PromotionVO reward)
	{
		if(reward == null || string.IsNullOrEmpty(reward.promo_id))
		{
			return false;
		}

		// A reward needs a promo_id for its key, plus non-empty item and itemdata values.
		if(string.IsNullOrEmpty(reward.item) || string.IsNullOrEmpty(reward.itemdata))
		{
			return false;
		}

		return true;
	}
}
