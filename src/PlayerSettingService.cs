/*
 * ChangeUserName keeps the callbacks in requestCallbacks and sends the rename. The reply goes
 * through ProcessBackendResponse, which gets two things: the merge into PlayerService's player as
 * the success step, and the error text for failure.
 */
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
			PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
			PlayerRO changed = PlayerRO.Parse(resultData);
			player.UpdatePlayer(changed);
			// The merge leaves the name as it was.
			if (changed != null && changed.user != null && !string.IsNullOrEmpty(changed.user.username))
			{
				// This runs after the merge, so a returned non-empty name replaces the old one and
				// an empty one keeps it.
				player.user.username = changed.user.username;
			}
		}, null, Util.GetWord("change_name_error", "Cannot change the name"));
	}
}
