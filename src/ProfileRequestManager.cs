using System;

/// <summary>
/// Fetches another player's profile (user and characters) as a PlayerRO.
/// </summary>
public class ProfileRequestManager
{
	private Action<bool, string, PlayerRO> onCompleted;

	/// <summary>
	/// The callback gets success, the error message on failure, and the player on success.
	/// </summary>
	public void GetPlayerInfo(int uuid, Action<bool, string, PlayerRO> callback)
	{
		onCompleted = callback;
		APILondonGetUserProfile request = new APILondonGetUserProfile(uuid, GetPlayerInfoCompleted);
		Singleton<NetworkManager>.Instance.Send(request, true);
	}

	private void GetPlayerInfoCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		bool success = false;
		string errorMessage = null;
		PlayerRO player = null;

		if (backendResult == APIRequestClass.BackendResult.Success)
		{
			player = PlayerRO.Parse(backendResultData);
			success = player != null && player.user != null;
			if (!success)
			{
				errorMessage = "GetPlayerInfo: no user in the reply";
			}
		}
		else
		{
			errorMessage = string.IsNullOrEmpty(request.ErrorMessage) ? backendResultData : request.ErrorMessage;
		}

		if (!success)
		{
			ConsoleLog.LogWarning("ProfileRequestManager >> GetPlayerInfo >> " + errorMessage);
		}

		if (onCompleted != null)
		{
			onCompleted(success, errorMessage, player);
		}
	}
}
