using System;

/// <summary>
/// Buys a full stamina bar for hard currency and brings the player's stamina in line with the
/// backend's count. refillStaminaState tells what the player was about to do when asked to refill.
/// </summary>
public class RefillStaminaService : ApiHandleService<RefillStaminaService>
{
	public enum RefillStaminaState
	{
		Idle,
		PlayNormalLevel,
		PlaySpecialEvent
	}

	public RefillStaminaState refillStaminaState = RefillStaminaState.Idle;

	public bool CanRefillStamina()
	{
		return Singleton<BalanceService>.Instance.GetHardCurrency() >= GameConfig.Instance.StaminaRefillPrice;
	}

	public void RefillStamina(Action onSuccess, Action onFail)
	{
		requestCallbacks = new Action[] { onSuccess, onFail };
		APIRefillStamina request = new APIRefillStamina(OnRefillStaminaCallback);
		Singleton<NetworkManager>.Instance.Send(request);
	}

	private void OnRefillStaminaCallback(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		ProcessBackendResponse(result, resultData, () =>
		{
			ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(resultData));
			refillStaminaState = RefillStaminaState.Idle;
		}, null, Util.GetWord("stamina_dialog_fail", "Cannot refill the energy"));
	}

	public void SyncStamina(Action[] callbacks)
	{
		requestCallbacks = callbacks;
		APISyncStamina request = new APISyncStamina(OnSyncStaminaCallback);
		Singleton<NetworkManager>.Instance.Send(request);
	}

	private void OnSyncStaminaCallback(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		ProcessBackendResponse(result, resultData, () =>
		{
			ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(resultData));
		}, null, "[STAMINA] Error to sync stamina");
	}
}
