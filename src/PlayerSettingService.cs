using System;

/// <summary>
/// Changes the player's own settings on the backend.
/// </summary>
public class PlayerSettingService : ApiHandleService<PlayerSettingService>
{
	public void ChangeUserName(string username, Action[] callbacks)
	{
		requestCallbacks = callbacks;
		APIChangeUserName request = new APIChangeUserName(username, OnChangeUserNameCallback);
		Singleton<NetworkManager>.Instance.Send(request);
	}

	private void OnChangeUserNameCallback(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		ProcessBackendResponse(result, resultData, () =>
		{
			ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(resultData));
		}, null, Util.GetWord("change_name_error", "Cannot change the name"));
	}
}
