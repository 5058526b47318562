using System;
using System.Collections.Generic;

/// <summary>
/// Logs the player in as a loading operation and holds the player's record and those of the other
/// players met in co-op. The login reply also fills the user service: session token, Facebook id,
/// clan, new-user flag, balances and inventory.
/// </summary>
public class PlayerService : ApiHandleService<PlayerService>, ILoadingOperation
{
	private const string rateUsFile = "RateUsDialog";
	private const string rateUsShownKey = "RateUsDialogShown";
	private const string rateUsShowDayKey = "RateUsDialogShowDay";

	public PlayerRO player;
	public List<PlayerRO> otherPlayers = new List<PlayerRO>();

	private bool loadingDone;
	private Exception loadingError;
	private string lastUserData;

	#region ILoadingOperation
	public bool IsLoadingDone()
	{
		return loadingDone;
	}

	public Exception GetLoadingError()
	{
		return loadingError;
	}

	/// <summary>
	/// Logs in as the configured test user, else as the user stored on this device, else as a new
	/// user (-1).
	/// </summary>
	public void StartLoading()
	{
		loadingDone = false;
		loadingError = null;

		int uuid = AppConfig.Instance.AppSettings.customUUID;
		if (uuid <= -1)
		{
			uuid = ClientSetting.Instance.InitialUUID;
		}

		ConsoleLog.LogFormat("PlayerService >> StartLoading >> uuid = {0}", uuid);
		APIGetUser request = new APIGetUser(uuid, OnGetUserCallback);
		Singleton<NetworkManager>.Instance.Send(request);
	}
	#endregion

	private void OnGetUserCallback(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		switch (result)
		{
		case APIRequestClass.BackendResult.Success:
			try
			{
				PlayerRO newPlayer = PlayerRO.Parse(resultData);
				if (newPlayer == null || newPlayer.user == null)
				{
					throw new Exception("GetUser: no user in the reply");
				}
				player = newPlayer;
				lastUserData = resultData;

				if (!UserService.Instance.ParseUserData(resultData))
				{
					throw new Exception("GetUser: the user data could not be read");
				}

				if (AppConfig.Instance.AppSettings.customUUID <= -1)
				{
					ClientSetting.Instance.InitialUUID = player.user.uuid;
				}
				ConsoleLog.LogFormat("PlayerService >> logged in >> uuid = {0}, new user = {1}", player.user.uuid, UserService.NewUser);
			}
			catch (Exception e)
			{
				ConsoleLog.LogError("PlayerService >> OnGetUserCallback >> " + e);
				loadingError = new Exception(Util.GetWord("gl_error_get_user", "Cannot get the player's data"), e);
			}
			break;
		default:
			ConsoleLog.LogErrorFormat("PlayerService >> OnGetUserCallback >> {0} >> {1}", result, resultData);
			loadingError = new Exception(string.IsNullOrEmpty(request.ErrorMessage) ? Util.GetWord("gl_error_get_user", "Cannot get the player's data") : Util.GetWord(request.ErrorMessage, request.ErrorMessage));
			break;
		}

		loadingDone = true;
	}

	/// <summary>
	/// The last login reply, to rebuild the player from.
	/// </summary>
	public string GetDummyUserData()
	{
		return lastUserData;
	}

	public void AddOtherPlayer(PlayerRO otherPlayer)
	{
		if (otherPlayer != null && !otherPlayers.Contains(otherPlayer))
		{
			otherPlayers.Add(otherPlayer);
		}
	}

	public void RemovePlayer(PlayerRO otherPlayer)
	{
		otherPlayers.Remove(otherPlayer);
	}

	#region Rate us
	public bool RateUsDailogShown
	{
		get
		{
			return Singleton<LocalDataService>.Instance.GetBoolFromFile(rateUsShownKey, rateUsFile) ?? false;
		}
		set
		{
			Singleton<LocalDataService>.Instance.SetValueToFile(rateUsShownKey, value, rateUsFile, LocalFileMode.Update);
		}
	}

	/// <summary>
	/// Until the player rates, the prompt shows again once the player has logged in on the day
	/// that "later" set.
	/// </summary>
	public bool ShouldShowRateUsDialog()
	{
		if (RateUsDailogShown || player == null)
		{
			return false;
		}

		int? showDay = Singleton<LocalDataService>.Instance.GetIntFromFile(rateUsShowDayKey, rateUsFile);
		if (showDay == null)
		{
			return true;
		}

		float totalLoginDays = player.stat != null ? player.stat.total_login_days : 0f;
		return totalLoginDays >= showDay.Value;
	}
	#endregion
}
