/*
 * Starts a level on the backend, with a stamina check first for co-op play. StartCoopLevel syncs
 * stamina, then compares the level's stamina cost with the player's stamina. It either reports
 * Fail through the caller's callbacks or hands off to StartLevel. StartLevel stores the callbacks
 * in requestCallbacks and sends the request. Its response goes to ProcessBackendResponse, which on
 * success parses the returned player data and applies it to the player.
 */
using System;
using UnityEngine;

public class LevelCookerService : ApiHandleService<LevelCookerService>
{
	public LevelCookerService()
	{
	}

	public void StartCoopLevel(string levelId, System.Action[] callbacks)
	{
		// The check runs inside the action given to SyncStamina, so it reads the stamina value
		// after that sync.
		ApiHandleService<RefillStaminaService>.Instance.SyncStamina(new[]
		{
			() =>
			{
				// Only a strictly larger cost is refused; a cost of 5 against 5 stamina still
				// starts the level.
				if (ApiHandleService<LevelService>.Instance.GetLevel(levelId).stamina_cost > ApiHandleService<PlayerService>.Instance.player.user.Stamina)
				{
					InGameNotificationManager.Instance.ShowMessage(Util.GetWord("not_enough_stamina", "Not enough stamina!"), InGameNotificationManager.MessageColor.Red);
					// The callbacks are stored before RunCallback so the Fail result reaches this
					// caller's callbacks.
					ApiHandleService<LevelCookerService>.Instance.requestCallbacks = callbacks;
					this.RunCallback(APIRequestClass.BackendResult.Fail);
				}
				else
				{
					this.StartLevel(levelId, callbacks);
				}
			}
		});
	}

	public void StartLevel(string levelId, System.Action[] callbacks)
	{
		this.requestCallbacks = callbacks;
		APIStartLevel api = new APIStartLevel(levelId, -1, 0, OnStartLevelCallBack);
		NetworkManager.Instance.Send(api, false);
	}

	void OnStartLevelCallBack(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		this.ProcessBackendResponse(backendResult, backendResultData, delegate ()
		{
			StartlevelProceed(backendResultData);
		}, errorMessage: "[STAMINA] Error to consume stamina for level");
	}

	void StartlevelProceed(string backendData)
	{
		PlayerRO playerRO = PlayerRO.Parse(backendData);
		ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerRO);
	}
}
