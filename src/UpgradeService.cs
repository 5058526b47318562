/*
 * Sends a character-upgrade request and applies the reply to the local balance and character, in
 * the same flow as evolving. It also checks whether a character's upgrade cost is affordable.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class UpgradeService : ApiHandleService<UpgradeService> {

	public UpgradeService () {
	}

	public static void UpgradeCharacter(string cuid, Action[] callbacks)
    {
        // Stored on the shared Instance; a second upgrade sent before the reply replaces these
        // callbacks.
        Instance.requestCallbacks = callbacks;
		APICharacterUpgrade request = new APICharacterUpgrade(cuid, Instance.OnCharacterUpgradeRequestSent);
		NetworkManager.Instance.Send(request);
	}
	
	private void OnCharacterUpgradeRequestSent(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request){		
		switch(backendResult){
		case APIRequestClass.BackendResult.Success:
			JsonData apiDataJson = JsonMapper.ToObject(backendResultData);
			if(apiDataJson.Keys.Contains("balance") && apiDataJson["balance"] != null && apiDataJson["balance"].Keys.Contains("soft_currency1")){
				int localBalance = (int)apiDataJson["balance"]["soft_currency1"];
				BaseUserService.UpdateCurrency("soft_currency1", localBalance, "characterupgrade", "standard");
			}
			if(apiDataJson["character"] != null){
				bool updateResult = UserService.Instance.UpdateCharacter(apiDataJson["character"].ToJson());
				// A success whose character cannot be applied locally reaches the callbacks as
				// Fail.
				if(updateResult == false){
					backendResult = APIRequestClass.BackendResult.Fail;
				}
			}
			break;
		case APIRequestClass.BackendResult.Fail:
			// These logs print the result value, not the response data.
			ConsoleLog.Log("DoCallback >> Fail : " + backendResult);
			break;
		case APIRequestClass.BackendResult.Warning:
			ConsoleLog.Log("DoCallback >> Warning : " + backendResult);
			break;
		}
		
		RunCallback (backendResult);
	}

	public bool HasEnoughCoinsToUpgrade(string ID){
		bool result = false;
		
		List<PlayerCharacter> playerCharactersList = UserService.Instance.GetAllCharacters();
		foreach(PlayerCharacter player in playerCharactersList){
			// Linear search by CUID; an unknown id returns false. The cost check uses <=, so a
			// cost of 500 with a balance of 500 passes.
			if(player.CUID == ID){
				result = player.charLevelVO.upgrade_sc1_cost <= BaseUserService.GetSoftCurrency();
				break;
			}
		}
		
		return result;
	}
}
