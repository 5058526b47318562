/*
 * Fetches the list of helper players from the backend and hands it to the caller's callbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class HelperService : ApiHandleService<HelperService>
{
	private Action<List<PlayerRO>> successCallback;
	private Action<string> failCallback;

	/// <summary>
	/// A new call replaces callbacks still waiting from an earlier one.
	/// </summary>
	public void GetHelpers(Action<List<PlayerRO>> successCallback, Action<string> failCallback)
	{
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		
		APIHelpers api = new APIHelpers(OnGetHelpersCompleted);
        Singleton<NetworkManager>.Instance.Send(api, false);
	}
	
	private void OnGetHelpersCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		switch(result)
		{
		case APIRequestClass.BackendResult.Success:
			// A null body counts as failure; a body that is not valid JSON makes JsonMapper throw
			// here, since this method does not catch it.
			if(resultData != null)
            {
				List<PlayerRO> helpers = JsonMapper.ToObject<List<PlayerRO>>(resultData);
                if (this.successCallback != null)
                {
                    this.successCallback(helpers);
                    // Only the callback that ran is cleared; the other stays until a later call
                    // replaces it.
                    this.successCallback = null;
                }
			}
			else
			{
				ConsoleLog.LogError("OnGetHelpersCompleted[ProcessingFail] > result data is empty");
				if(this.failCallback != null)
                {
                    this.failCallback("Result data is empty");
                    this.failCallback = null;
                }
			}
			break;
			
		case APIRequestClass.BackendResult.Fail:
            {
                ConsoleLog.LogError("OnGetHelpersCompleted[Fail] > " + resultData);
                if (this.failCallback != null)
                {
                    this.failCallback(resultData);
                    this.failCallback = null;
                }
                break;
            }
		}
	}
}
