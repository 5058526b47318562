/*
 * Fetches the player's daily reward state from the backend and exposes the day count and whether
 * new rewards exist, reporting progress through the loading-operation methods. StartLoading sends
 * the request, and the completion callback parses the reply, records any error and marks loading
 * done.
 */
using System;
using LitJson;

public class DailyRewardService : Singleton<DailyRewardService>, ILoadingOperation
{
	private Exception _loadingError = null;
	private bool _loadingDone = false;
	
	public int CurrentDayCount { get; protected set; }
	public bool HasNewRewards { get; protected set; }

	public bool IsLoadingDone()
	{
		return _loadingDone;
	}

	public Exception GetLoadingError()
	{
		return _loadingError;
	}

	public void StartLoading()
	{
		// A finished load with no error is kept as is; a load that ended with an error is sent
		// again.
		if (IsLoadingDone() && GetLoadingError() == null)
			return;

		_loadingDone = false;
		_loadingError = null;

		APIGetDailyReward getDailyReward = new APIGetDailyReward(OnGetDailyRewardCompleted);
        Singleton<NetworkManager>.Instance.Send(getDailyReward, true);
	}

	private void OnGetDailyRewardCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		switch(result)
		{
			case APIRequestClass.BackendResult.Success:
				if(resultData != null)
				{
					try
					{
						APIGetDailyReward.GetDailyRewardResult data = JsonMapper.ToObject<APIGetDailyReward.GetDailyRewardResult>(resultData);
						CurrentDayCount = data.day;
						HasNewRewards = data.is_new;
					}
					catch(Exception e)
					{
						ConsoleLog.LogError("OnGetDailyRewardCompleted[ProcessingFail] > " + e.ToString());
						_loadingError = e;
					}
				}
				break;
			case APIRequestClass.BackendResult.Fail:
				ConsoleLog.LogError("OnGetDailyRewardCompleted[Fail] > " + resultData);
				_loadingError = new Exception("OnGetDailyRewardCompleted[Fail]");
				break;
		}

		// Set for every result, including failures, so IsLoadingDone alone does not mean
		// CurrentDayCount and HasNewRewards were filled.
		_loadingDone = true;
	}

	public void OpenedDialogOnce()
	{
		HasNewRewards = false;
	}

}
