/*
 * Sends a character-evolve request, applies the reply to local state, and answers evolve
 * eligibility questions from character data. EvolveCharacter stores the caller's callbacks on the
 * shared Instance and sends the request. OnEvolveResultReceived then updates the soft currency
 * balance and the character, and hands the result, possibly downgraded, to RunCallback. The check
 * methods read UserService data and base info without any network call.
 */
using System;
using UnityEngine;
using LitJson;

public class EvolveService : ApiHandleService<EvolveService>{
	
    public EvolveService () {
	}

	public static void EvolveCharacter(string cuid, Action[] callbacks)
    {
        // A second call made before the reply arrives replaces these callbacks.
        Instance.requestCallbacks = callbacks;
		APICharacterEvolve request = new APICharacterEvolve(cuid, Instance.OnEvolveResultReceived);
		NetworkManager.Instance.Send(
			request
		);
	}

	private void OnEvolveResultReceived(APIRequestClass.BackendResult result, string resultData, APIRequestClass request){
		switch(result){
		case APIRequestClass.BackendResult.Success:
            JsonData json = JsonMapper.ToObject(resultData);
			if(json.Keys.Contains("balance") && json["balance"] != null && json["balance"].Keys.Contains("soft_currency1")){
				int localBalance = (int)json["balance"]["soft_currency1"];
				BaseUserService.UpdateCurrency("soft_currency1", localBalance, "characterevolve", "standard");
			}
			if(json["character"] != null){
				bool updateResult = UserService.Instance.UpdateCharacter(json["character"].ToJson());
				// A server success whose character data cannot be applied locally is reported to
				// the callbacks as Fail.
				if(updateResult == false){
					result = APIRequestClass.BackendResult.Fail;
				}
			}
			break;
		case APIRequestClass.BackendResult.Fail:
			ConsoleLog.Log("DoCallback >> Fail to get Evolve result" + resultData);
			break;
		case APIRequestClass.BackendResult.Warning:
			ConsoleLog.Log("DoCallback >> Warning to get Evolve result" + resultData);
			break;
		}
		
		RunCallback(result);
	}

	public bool CanCharacterEvolve(string charId){
		PlayerCharacter character = UserService.Instance.GetCharacter(charId);
		return (CanCharacterEvolve(character));
	}
	
	public bool CanCharacterEvolve(PlayerCharacter character){
		CharBaseInfoVO characterBaseInfo = character.charBaseVO;
		// Both gates must pass. For example, grade 3 with 4 required fails here, and the level
		// must also have reached max_level.
		if(character.grade < characterBaseInfo.grade_required_for_evolution){
			return false;
		}
		
		if(character.level < characterBaseInfo.max_level){
			return false;
		}
		
		return true;
	}
	
	public bool HasEnoughSoftCurrency(CharBaseInfoVO characterBase){
		// The check is greater-or-equal, so a balance exactly equal to the cost is enough.
		return (BaseUserService.GetSoftCurrency() >= characterBase.sc1_required_for_evolution);
	}
	
	public CharBaseInfoVO GetNextEvolveCharacter(string charId){
		CharBaseInfoVO nextBase = null;
		CharBaseInfoVO currentBase = UserService.Instance.GetCharacter(charId).charBaseVO;
		// A throwaway character is filled from the next evolution id only to obtain its base info;
		// null is returned when next_evolution is empty.
		PlayerCharacter playerCharacter = new PlayerCharacter();
		string nextEvolveCharacterId = currentBase.next_evolution;
		if(!string.IsNullOrEmpty(nextEvolveCharacterId)){
			playerCharacter.SetFromID(nextEvolveCharacterId);
			CharBaseInfoVO.UpdateCharacterDetail(playerCharacter);
			nextBase = playerCharacter.charBaseVO;
		}
		return nextBase;
	}
	
	public bool HasNextEvolveCharacter(CharBaseInfoVO currentChar){
		return !string.IsNullOrEmpty(currentChar.next_evolution);
	}
}
