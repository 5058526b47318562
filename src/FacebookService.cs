/*
 * Links the player's game account to a Facebook account and keeps the Facebook friend and invite
 * data the game uses. A log-in runs as a chain of callbacks. FacebookLogin initializes the helper
 * if needed and logs in, then reads the user's Facebook ID into currentFbIdFromFacebook and asks
 * the backend which game UUID holds that ID. GetUserIDCallback compares the answer with the UUID
 * and Facebook ID stored in ClientSetting, then saves the ID, warns about a mismatch, loads friend
 * data or finishes. Login and save-ID callbacks are kept in fields between these asynchronous
 * steps, so a new call replaces the earlier ones.
 */
using System.Collections.Generic;
using LitJson;
using System;

public class FacebookService : ApiHandleService<FacebookService>
{
    /// <summary>
    /// One flag per tracked backend request; TotalProcess is not a request but the count of the
    /// members before it, used to size and loop over processList.
    /// </summary>
    private enum Process
    {
        InvitedFriendList,
        PlayerFriendData,
        TotalProcess
    }

    /// <summary>
    /// Each value is cast to int and sent as the message type by SendInboxMessage, so changing a
    /// number changes what is sent.
    /// </summary>
    public enum SendMessageType
    {
        Invite = 4,
        RequestStamina = 3
    }

	public event System.Action FacebookLoginEvent;
	public event System.Action FacebookLogoutEvent;

    /// <summary>
    /// Stored by FacebookLogin and invoked later from the asynchronous steps; loginSuccessCallback
    /// and loginErrorCallback are called without a null check, so they must be set before any step
    /// reaches them.
    /// </summary>
    private System.Action loginSuccessCallback;
	private System.Action loginErrorCallback;
	private System.Action<string, System.Action, System.Action> loginWarningCallback;
    /// <summary>
    /// One-shot callbacks for SaveFacebookIDToBackend; the Raise methods clear each one after it
    /// runs.
    /// </summary>
    private System.Action saveIdSuccess;
    private System.Action saveIdFail;

    /// <summary>
    /// Filled from the helper after a successful log-in; the save, compare and store steps all use
    /// this field rather than a parameter, and FacebookLogout empties it.
    /// </summary>
    public string currentFbIdFromFacebook = string.Empty;

    private HashSet<string> invitedFriendList = new HashSet<string>();
    private FacebookInvitedFriendVO facebookInvitedFriendInfo;
    private List<string> joinedFriendList = new List<string>();
	
	/// <summary>
	/// Indexed by Process; ResetProcessCheck clears it and each finishing request sets only its own
	/// flag.
	/// </summary>
	private bool[] processList = new bool[(int)Process.TotalProcess];
	/// <summary>
	/// Keyed by fb_id and rebuilt together with facebookPlayerFriendList by
	/// ParseFacebookPlayerFriend.
	/// </summary>
	public Dictionary<string, FacebookPlayerFriendVO> facebookPlayerFriends = new Dictionary<string, FacebookPlayerFriendVO>();
	public List<FacebookPlayerFriendVO> facebookPlayerFriendList = new List<FacebookPlayerFriendVO>();
	
	/// <summary>
	/// Invokes and then clears the stored callback, so it runs at most once per
	/// SaveFacebookIDToBackend call; the fail callback is left in place.
	/// </summary>
	private void RaiseSaveIdSuccessCallback()
    {
        if (this.saveIdSuccess != null)
        {
            this.saveIdSuccess();
            this.saveIdSuccess = null;
        }
    }

    private void RaiseSaveIdFailCallback()
    {
        if (this.saveIdFail != null)
        {
            this.saveIdFail();
            this.saveIdFail = null;
        }
    }

    /// <summary>
    /// Stores the callbacks for RunCallback, then reports Success at once when not logged in, or
    /// fetches the Facebook friends and saves their IDs to the backend, reporting Fail if either
    /// step fails.
    /// </summary>
    public void LoadFacebookBackendData(params System.Action[] callbacks)
    {
        Instance.requestCallbacks = callbacks;
        ResetProcessCheck();

        if (!FB.IsLoggedIn)
        {
            RunCallback(APIRequestClass.BackendResult.Success);
        }
        else
        {
            Singleton<FacebookSocialService>.Instance.GetFacebookFriends(() =>
                {
                    Singleton<FacebookSocialService>.Instance.SaveFriendsIdsToBackend(() =>
                        {
                            RunCallback(APIRequestClass.BackendResult.Success);
                        },
                    () =>
                        {
                            RunCallback(APIRequestClass.BackendResult.Fail);
                        });
                },
            () =>
                {
                    RunCallback(APIRequestClass.BackendResult.Fail);
                });
        }
    }
	
	private void ResetProcessCheck()
	{
		for(int i = 0; i < (int)Process.TotalProcess; i++)
		{
			processList[i] = false;
		}
	}
	
	/// <summary>
	/// Returns false at the first unset flag; for example flags {true, false} give false and {true,
	/// true} give true.
	/// </summary>
	private bool IsProcessAllDone()
	{
		bool result = true;
		for(int i = 0; i < (int)Process.TotalProcess; i++)
		{
			if(!processList[i])
			{
				result = processList[i];
				break;
			}
		}
		return result;
	}

    /// <summary>
    /// HashSet.Add returns false for a name already present; the set stays unchanged and only a
    /// warning is logged.
    /// </summary>
    public void AddInviteFriend(string name)
    {
        if (!invitedFriendList.Add(name))
        {
            ConsoleLog.LogWarningFormat("AddInviteFriend with same name : '{0}'", name);
        }
    }

    public bool IsInvitedFriend(string name)
    {
        return invitedFriendList.Contains(name);
    }

    public int GetInvitedFriendCount()
    {
        return invitedFriendList.Count;
    }

    /// <summary>
    /// Counts the friend list held by FacebookHelper, not joinedFriendList.
    /// </summary>
    public int GetJoinedFriendCount()
    {
        return Singleton<FacebookHelper>.Instance.GetFacebookPlayerFriendData().Count;
    }

    private void GetInvitedFriendList()
    {
        // The player's UUID is sent as a string, and the answer goes to
        // OnGetFacebookFriendFromBackendFinish.
        APIGetFacebookInvitedAndRewarded api = new APIGetFacebookInvitedAndRewarded(PlayerService.Instance.player.user.uuid.ToString(), "1", OnGetFacebookFriendFromBackendFinish);
        Singleton<NetworkManager>.Instance.Send(api, false);
    }

    void OnGetFacebookFriendFromBackendFinish(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch(backendResult)
        {
        case APIRequestClass.BackendResult.Success:
            {
                try
                {
                    ConsoleLog.LogFormat("OnGetFacebookFriendFromBackendFinish >> data = {0}", backendResultData);

                    // The parse result is not checked and ParseFacebookInvitedFriendInfo logs its
                    // own errors, so a body that fails to parse still leaves backendResult as
                    // Success.
                    ParseFacebookInvitedFriendInfo(backendResultData);
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogErrorFormat("OnGetFacebookFriendFinish >>> err: {0}\nStackTrace: {1}, data :{2}", ex.Message, ex.StackTrace, backendResultData);
                }
                break;
            }
        case APIRequestClass.BackendResult.Fail:
            {
                ConsoleLog.LogError("OnGetFacebookFriendFromBackendFinish >> Fail");
                break;
            }
        }
	
		// The flag is set on every outcome, and the stored callbacks run only when the other
		// request's flag is set too, with this response's result.
		processList[(int)Process.InvitedFriendList] = true;
		if(IsProcessAllDone()) RunCallback(backendResult);
    }

    /// <summary>
    /// A second call before the first answers replaces both stored callbacks, so only the latest
    /// pair runs; the ID stored on success is currentFbIdFromFacebook, not fbId.
    /// </summary>
    public void SaveFacebookIDToBackend(string fbId, System.Action saveIdSuccess, System.Action saveIdFail)
    {
        this.saveIdSuccess = saveIdSuccess;
        this.saveIdFail = saveIdFail;
        APISaveSocialID api = new APISaveSocialID(AppConfig.facebookSocial, fbId, OnSaveFacebookIdFinish);
        Singleton<NetworkManager>.Instance.Send(api, false);
    }

    void OnSaveFacebookIdFinish(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        // Parsed before the switch; a body that cannot be parsed leaves jsonData null.
        JsonData jsonData = null;
        try
        {
            jsonData = JsonMapper.ToObject(backendResultData);
        }
        catch (Exception ex)
        {
            ConsoleLog.LogErrorFormat("OnSaveFacebookIdFinish >>> err: {0}, data :{1}", ex.Message, backendResultData);
        }

        // JsonData implements IDictionary, so this is null only when parsing failed, which skips
        // the error check below.
        System.Collections.IDictionary dict = jsonData as System.Collections.IDictionary;

        switch (backendResult)
        {
        case APIRequestClass.BackendResult.Success:
            {
                ConsoleLog.LogFormat("OnSaveFacebookIdFinish >> data = {0}", backendResultData);
                // On success the same field is written to settings, the player and
                // BaseUserService, and the inbox is refreshed before the success callback runs.
                ClientSetting.Instance.InitialFacebookID = Instance.currentFbIdFromFacebook;
                ApiHandleService<PlayerService>.Instance.player.user.facebook_id = BaseUserService.fbid = Instance.currentFbIdFromFacebook;
                InboxService.Instance.RefreshInboxData();
                RaiseSaveIdSuccessCallback();
                break;
            }
        case APIRequestClass.BackendResult.Fail:
            {
                ConsoleLog.LogError("OnSaveFacebookIdFinish >> Fail");
                if (dict != null && dict.Contains("error"))
                {
                    // Only the exact text "Validation error" clears the user and kicks; any other
                    // error is just logged, and the fail callback runs in both cases.
                    if (jsonData["error"].ToString().Equals("Validation error"))
                    {
                        Singleton<FacebookManager>.Instance.ClearUserAndKick(false);
                    }
                    else
                    {
                        ConsoleLog.LogErrorFormat("OnSaveFacebookIdFinish >>> err: {0} :, data {1}", "backend Error", backendResultData);
                    }
                }
                RaiseSaveIdFailCallback();
                break;
            }
        }
    }

    private void GetPlayerFriendData()
	{
		// Without a Facebook log-in there is nothing to fetch, so the flag is set and the result
		// counts as Success.
		if(!FB.IsLoggedIn)
		{
			processList[(int)Process.PlayerFriendData] = true;
			if(IsProcessAllDone()) RunCallback(APIRequestClass.BackendResult.Success);
			return;
		}
		
		List<FacebookHelper.FacebookUser> fbData = Singleton<FacebookHelper>.Instance.GetFacebookPlayerFriendData();
        List<string> fbIds = new List<string>();

        for (int i = 0; i < fbData.Count; i++)
        {
            fbIds.Add(fbData[i].fbId);
        }

        // With no friends, no request is sent; the empty string is handled as a success response,
        // and its failed parse leaves the result Success.
        if (fbIds.Count > 0)
        {
            APIGetFriendsInfo api = new APIGetFriendsInfo(fbIds.ToArray(), OnGetFacebookFriendInfo);
            Singleton<NetworkManager>.Instance.Send(api, false);
        }
        else
        {
            OnGetFacebookFriendInfo(APIRequestClass.BackendResult.Success, string.Empty, null);
        }
    }

    private void OnGetFacebookFriendInfo(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
        case APIRequestClass.BackendResult.Success:
            {
                try
                {
                    // A parse failure turns the result into Fail only for a non-empty body.
                    if (!ParseFacebookPlayerFriend(backendResultData) && backendResultData != string.Empty)
                    {
                        backendResult = APIRequestClass.BackendResult.Fail;
                    }
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogErrorFormat("OnGetFacebookFriendInfo >>> err: {0}\nStackTrace: {1}, data :{2}", ex.Message, ex.StackTrace, backendResultData);
                    backendResult = APIRequestClass.BackendResult.Fail;
                }
                break;
            }
        case APIRequestClass.BackendResult.Fail:
            {
                ConsoleLog.LogError("OnGetFacebookFriendInfo >> Fail");
                break;
            }
        }
	
		// As for the invite request, the flag is set on every outcome and the stored callbacks run
		// once both flags are set.
		processList[(int)Process.PlayerFriendData] = true;
		if(IsProcessAllDone()) RunCallback(backendResult);
    }

    /// <summary>
    /// Sends one request per ID, all from the player's stored Facebook ID and with the same type;
    /// an empty list sends nothing, and each answer is only logged.
    /// </summary>
    public void SendInboxMessage(SendMessageType sendType, List<string> fbIds)
    {
        for(int i = 0; i < fbIds.Count; i++)
        {
            APISendInboxMessage api = new APISendInboxMessage(BaseUserService.fbid, fbIds[i], (int)sendType, OnSendInboxMessageFinish);
            Singleton<NetworkManager>.Instance.Send(api, false);
        }
    }

    void OnSendInboxMessageFinish(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
        case APIRequestClass.BackendResult.Success:
            {
                try
                {
                    ConsoleLog.LogFormat("OnSendInboxMessageFinish >> data = {0}", backendResultData);
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogErrorFormat("OnSendInboxMessageFinish >>> err: {0}\nStackTrace:{1}\ndata: {2}", ex.Message, ex.StackTrace, backendResultData);
                }
                break;
            }
        case APIRequestClass.BackendResult.Fail:
            {
                ConsoleLog.LogError("OnSendInboxMessageFinish >> Fail");
                break;
            }
        }
    }

	public FacebookPlayerFriendVO GetFacebookPlayerFriendData(string fbId)
	{
		// Returns null for an ID that is not among the parsed friends.
		if (facebookPlayerFriends.ContainsKey(fbId))
			return facebookPlayerFriends[fbId];

		return null;
	}

    public bool ParseFacebookPlayerFriend(string jsonString)
    {
        bool result = false;

        try
        {
            ConsoleLog.LogFormat("UserService >> ParseFacebookPlayerFriend >> Start Parse >> {0}", jsonString);

            JsonData jsonData = JsonMapper.ToObject(jsonString);
			// The dictionary is cleared after the JSON parses but before the list is replaced, so
			// a missing "friends" key leaves the dictionary empty while the list keeps its old
			// contents.
			facebookPlayerFriends.Clear();
            facebookPlayerFriendList = JsonMapper.ToObject<List<FacebookPlayerFriendVO>>(jsonData["friends"].ToJson());

            foreach (FacebookPlayerFriendVO vo in facebookPlayerFriendList)
            {
                // Dictionary.Add throws on a repeated or null fb_id; the catch below then returns
                // false, with the dictionary holding only the entries added before it.
                facebookPlayerFriends.Add(vo.fb_id, vo);
            }
			
			result = true;
        }
        catch (Exception ex)
        {
            ConsoleLog.LogErrorFormat("UserService >> ParseFacebookPlayerFriend >> error: {0} \n StackTrace: {1}", ex.Message, ex.StackTrace);
        }
		
		return result;
    }

    public FacebookInvitedFriendVO FacebookInvitedFriend
    {
        get
        {
            // Never returns null: without parsed data a new empty object is returned on each read,
            // and changes made to it are not kept.
            if (this.facebookInvitedFriendInfo != null)
            {
                return this.facebookInvitedFriendInfo;
            }

            return new FacebookInvitedFriendVO();
        }
    }

    public bool ParseFacebookInvitedFriendInfo(string jsonString)
    {
        bool result = false;

        try
        {
            // On a parse failure the previous value stays.
            this.facebookInvitedFriendInfo = JsonMapper.ToObject<FacebookInvitedFriendVO>(jsonString);
            result = true;
        }
        catch (Exception ex)
        {
            ConsoleLog.LogErrorFormat("UserService >> ParseFacebookInvitedFriendInfo >> error: {0} \n StackTrace: {1}", ex.Message, ex.StackTrace);
        }

        return result;
    }

    /// <summary>
    /// Stores the three callbacks, then initializes the helper first when needed; both paths
    /// continue at OnFacebookLoginCallback.
    /// </summary>
    public void FacebookLogin(System.Action successCallback, System.Action errorCallback, System.Action<string, System.Action, System.Action> warningCallback)
	{
		ConsoleLog.Log("Logging into Facebook...");
		
		loginSuccessCallback = successCallback;
		loginErrorCallback = errorCallback;
		loginWarningCallback = warningCallback;
		if (!Singleton<FacebookHelper>.Instance.IsInitialized())
		{
			Singleton<FacebookHelper>.Instance.Initial(OnFacebookInitialCallback);
		}
		else
		{
			Singleton<FacebookHelper>.Instance.LogIn(OnFacebookLoginCallback);
		}
	}

	private void OnFacebookInitialCallback(bool resultCallback)
	{
		if (resultCallback)
		{
			Singleton<FacebookHelper>.Instance.LogIn(OnFacebookLoginCallback);
		}
		else
		{
			loginErrorCallback();
		}
	}

	private void OnFacebookLoginCallback(bool resultCallback)
	{
		if (resultCallback)
		{
			Singleton<FacebookHelper>.Instance.GetUserData(5000, true, false, false, false, false, OnFacebookGetUserCallback);
		}
		else
		{
			loginErrorCallback();
		}
	}

	private void OnFacebookGetUserCallback(bool resultCallback)
	{
        if (resultCallback)
        {
            ConsoleLog.Log("Getting User ID from Facebook ID...");
            // Kept before the backend lookup because GetUserIDCallback and the later save and
            // success steps compare against and store this field.
            currentFbIdFromFacebook = Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId;
            GetUserIDFromFacebookID();
        }
        else
        {
            loginErrorCallback();
        }
	}

    void GetUserIDFromFacebookID()
    {
        APIGetUUIDBySocialID api = new APIGetUUIDBySocialID(Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId,
            AppConfig.facebookSocial, GetUserIDCallback);
        Singleton<NetworkManager>.Instance.Send(api, false);
    }

	void GetUserIDCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
        ProcessBackendResponse(backendResult, backendResultData, (data) =>
        {
            // The outcome depends on two facts: whether the backend has a UUID bound to this
            // Facebook ID, and whether the device already has a player (InitialUUID > 0).
            if (data.Keys.Contains("user"))
            {
                // A null uuid means this Facebook ID is not bound to any game user yet.
                if (data["user"]["uuid"] == null)
                {
                    if (ClientSetting.Instance.InitialUUID > 0)
                    {
                        // The device's player has no Facebook ID yet, so this one is saved; on
                        // success the friend data is loaded, and on failure the login error
                        // callback runs.
                        if (string.IsNullOrEmpty(ClientSetting.Instance.InitialFacebookID))
                        {
                            SaveFacebookIDToBackend(currentFbIdFromFacebook, LoadFacebookBackendData, loginErrorCallback);
                        }
                        else if (currentFbIdFromFacebook != ClientSetting.Instance.InitialFacebookID)
                        {
                            // The device's player is tied to another Facebook ID; proceeding
                            // stores the new ID, sets InitialUUID to -1 and clears the user, while
                            // cancelling logs out.
                            loginWarningCallback(Util.GetWord("fbid_different_from_localdata", "This Facebook account is different from the Facebook account related to this user. If you continue, you will start the game over again."), () =>
                            {
                                ClientSetting.Instance.InitialFacebookID = currentFbIdFromFacebook;
                                ClientSetting.Instance.InitialUUID = -1;
                                Singleton<FacebookManager>.Instance.ClearUserAndKick(false);
                            }, () =>
                            {
                                FacebookLogout();
                            });
                        }
                        else if (!string.IsNullOrEmpty(NetworkManager.SessionToken))
                        {
                            LoadFacebookBackendData();
                        }
                        else
                        {
                            FacebookLoginSuccess();
                        }
                    }
                    else
                    {
                        // No player on the device, so the new ID is only stored.
                        ClientSetting.Instance.InitialFacebookID = currentFbIdFromFacebook;
                        FacebookLoginSuccess();
                    }
                }
                else
                {
                    var facebookUUID = data["user"]["uuid"].ToString();

                    if (ClientSetting.Instance.InitialUUID > 0)
                    {
                        // int.Parse throws on a non-numeric uuid. Example: InitialUUID 12 with a
                        // bound uuid "34" shows the warning, while "12" goes on to the session
                        // token check.
                        if (ClientSetting.Instance.InitialUUID != int.Parse(facebookUUID))
                        {
                            // Proceeding discards local data, then adopts the UUID bound to the
                            // social ID (the clearing resets the stored ids).
                            loginWarningCallback(Util.GetWord("uuid_different_from_facebook_uuid", "This Facebook account has other game user attached to it. If you proceed, you will lose all your current data."), () =>
                            {
                                Singleton<FacebookManager>.Instance.ClearUserAndKick(false);
                                ClientSetting.Instance.InitialFacebookID = currentFbIdFromFacebook;
                                ClientSetting.Instance.InitialUUID = int.Parse(facebookUUID);
                            }, () =>
                            {
                                FacebookLogout();
                            });
                        }
                        else if (!string.IsNullOrEmpty(NetworkManager.SessionToken))
                        {
                            LoadFacebookBackendData();
                        }
                        else
                        {
                            FacebookLoginSuccess();
                        }
                    }
                    else
                    {
                        // No player on the device yet, so the bound UUID and this Facebook ID are
                        // adopted.
                        ClientSetting.Instance.InitialUUID = int.Parse(facebookUUID);
                        ClientSetting.Instance.InitialFacebookID = currentFbIdFromFacebook;
                        FacebookLoginSuccess();
                    }
                }
            }
            else
            {
                loginErrorCallback();
            }
        }, () =>
        {
            loginErrorCallback();
        }, "Error on getting user ID from Facebook ID");
    }
	
	/// <summary>
	/// Loads the friend data with two callbacks: the first continues the log-in, loading level
	/// friends only when levels exist, and the second reports the error.
	/// </summary>
	private void LoadFacebookBackendData()
	{
		LoadFacebookBackendData(new System.Action[]{() => {
				if (LevelService.Instance.GetAllLevels().Count > 0)
				{
					LevelService.Instance.LoadFriends(new System.Action[]{() => {
						FacebookLoginSuccess();
					}, () => {
						// The error message is copied before the error callback runs.
						currentErrorMessage = LevelService.Instance.currentErrorMessage;
						loginErrorCallback();
					}});
				}
				else
				{
					FacebookLoginSuccess();
				}
			}, 
			() => {
				currentErrorMessage = "Error on loading Facebook backend data";
				loginErrorCallback();
			}});
	}

	/// <summary>
	/// Keeps the signed-in social ID (a log-in ended on this device's player), fires the event,
	/// then the stored success callback, which must not be null.
	/// </summary>
	private void FacebookLoginSuccess()
	{
		ClientSetting.Instance.InitialFacebookID = currentFbIdFromFacebook;
		if(FacebookLoginEvent != null)
		{
			FacebookLoginEvent();
		}
		
		loginSuccessCallback();
	}

	/// <summary>
	/// Clears the live and stored Facebook IDs before the event fires; InitialUUID and the friend
	/// data are left unchanged.
	/// </summary>
	public void FacebookLogout()
	{
        Singleton<FacebookHelper>.Instance.LogOut();
        currentFbIdFromFacebook = string.Empty;
        ClientSetting.Instance.InitialFacebookID = string.Empty;

		if (FacebookLogoutEvent != null)
		{
			FacebookLogoutEvent();
		}
	}
}
