/*
 * Keeps the local player's clan state and drives every clan action through backend requests sent
 * with NetworkManager. Each public action stores its callbacks in requestCallbacks and sends a
 * request. Its callback parses the reply through ProcessBackendResponse and then updates myClan,
 * the player's clan_id and chat-room membership. SetMyClan is where the player enters clan state:
 * it joins the clan chat room and listens for kick-out messages. ClearClanInfo undoes both. While
 * join requests are pending, the service stays in the default chat room and watches it for accept
 * or reject messages. Changes reach the UI through ChangedStateEvent, KickedOutEvent and
 * JoinRequestAcceptedEvent.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class ClanService : ApiHandleService<ClanService>
{
	/// <summary>
	/// These config properties read GameConfig.Instance on every access and cache nothing.
	/// </summary>
	public int MaxClanMembers 
	{
		get 
		{
			return GameConfig.Instance.MaxNumberClanMembers;
		}
	}

	public string[] CreateClanTrophyRequirementSteps
	{
		get
		{
			return GameConfig.Instance.TrophyRequirementSteps;
		}
	}

	public int ClanCreatePrice
	{
		get
		{
			return GameConfig.Instance.ClanCreatePrice;
		}
	}
	
	public int LevelUnlockClan
	{
		get
		{
			return GameConfig.Instance.LevelUnlockClan;
		}
	}


	private ClanVO myClan;
	public ClanVO MyClan { get { return myClan; }}

	public bool IsClanUnlocked
	{
		get
		{
			// Unlocked once the player's level reaches LevelUnlockClan: with a value of 5, level 5
			// passes and level 4 does not.
			return ApiHandleService<PlayerService>.Instance.player.user.Level >= LevelUnlockClan;
		}
	}

	public ClanMemberVO MyClanMember
	{
		get
		{ 
			// Indexes the dictionary directly, so myClan must be set and must hold the player's
			// uuid as a key; GetClanMemberByID is the lookup that returns null instead.
			return myClan.clanMemberDictionary[ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString()];
		}
	}

	private ClanVO receivedClanInfo;
	public ClanVO ReceivedClanInfo 
	{ 
		get
		{
			// Read-once: the getter hands back the stored clan and clears the field, so a second
			// read returns null. The join and edit callbacks take their stashed clan this way.
			var temp = receivedClanInfo;
			receivedClanInfo = null;
			return temp;
		}
	}

	private List<ClanVO> receivedClanList;
	public List<ClanVO> ReceivedClanList 
	{ 
		get
		{
			// Copies the list and clears the field; the List copy constructor needs a non-null
			// source, so read this once after GetClansCallback has stored a result.
			List<ClanVO> temp = new List<ClanVO>(receivedClanList);
			receivedClanList = null;
			return temp;
		}
	}

	/// <summary>
	/// Clan IDs whose join request is still unanswered; AddWaitingForRequest and
	/// ClearWaitingForRequests tie the default chat room subscription to whether this set is empty.
	/// </summary>
	public HashSet<string> waitingRequestClanIDs = new HashSet<string>();

	public delegate void GetClanInfoHandler(ClanVO clanInfo);
	/// <summary>
	/// Subscribers last for one reply only: GetClanInfoCallback invokes the event and then sets it
	/// to null.
	/// </summary>
	public event GetClanInfoHandler GetClanInfoEvent;

	public delegate void JoinRequestHandler(string clanName);
	public event JoinRequestHandler JoinRequestAcceptedEvent;

	private int currentErrorCode;
	public int CurrentErrorCode { get { return currentErrorCode; } }

	/// <summary>
	/// Response codes for which a failed accept still removes the join request message from clan
	/// chat.
	/// </summary>
	private HashSet<int> removeJoinClanMessageErrors = new HashSet<int>()
		{
			441,
			442,
			448
		};
	/// <summary>
	/// This code is also in the set above, so an accept failing with it still clears the request
	/// message and is kept in CurrentErrorCode.
	/// </summary>
	public readonly int userAlreadyHasClanErrorCode = 448;


    /// <summary>
    /// Get info for own clan from backend
    /// </summary>
	/// <param name="callbacks">Callbacks</param>
    public void GetMyClanInfo(string clanID, params Action[] callbacks)
    {
		GetClanInfo(clanID, callbacks);
		// SetMyClan is attached for this one request only, because GetClanInfoCallback drops all
		// handlers after each reply.
		GetClanInfoEvent += SetMyClan;
	}
	
    /// <summary>
    /// Get info for any clan from backend
    /// </summary>
	/// <param name="callbacks">Callbacks</param>
    public void GetClanInfoByID(string clanID, Action[] callbacks)
    {
		GetClanInfo(clanID, callbacks);
		GetClanInfoEvent += (ClanVO clan) => { receivedClanInfo = clan; };
	}

    private void GetClanInfo(string clanID, Action[] callbacks)
    {
		requestCallbacks = callbacks;
		GetClanInfoEvent = null;
		var request = new APIGetClanInformation(clanID, GetClanInfoCallback);
    	NetworkManager.Instance.Send(request);
    }

	
	private void SetMyClan(ClanVO clan)
	{
		// First-time setup runs only when the player has no clan_id or no local clan; refreshing
		// the clan already held skips it, so the room is not joined again and
		// ListenToKickOutMessage is not subscribed twice.
		if (string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.clan_id) || myClan == null)
		{
			ApiHandleService<PlayerService>.Instance.player.user.clan_id = BaseUserService.ClanID = clan.id;
			ChatManager.Instance.JoinChatRoom(clan.id, true);
			ChatManager.Instance.ReceivedNewMessageEvent += ListenToKickOutMessage;
		}
		
		myClan = clan;
		RaiseChangedClanState();
    	// Once in a clan, pending requests to other clans stop being tracked and the default chat
    	// room is left.
    	ClearWaitingForRequests();
	}

	private void ListenToKickOutMessage(ChatMessageVO chatMessage)
	{
		// Acts only on kickOut messages in this clan's room whose first parameter, turned into a
		// string by the concatenation, equals the player's uuid; KickFromClan sends that uuid as
		// the parameter.
		if (chatMessage.room == myClan.id && chatMessage.type == ChatMessageTypes.kickOut)
		{
			if (chatMessage.parameters.Count > 0 && chatMessage.parameters[0] + string.Empty == ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString())
			{
				ClearClanInfo();
				
				if (KickedOutEvent != null)
					KickedOutEvent();
			}
		}
	}

    private void GetClanInfoCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, (data) =>
		{
			// Nothing is raised when clan_info is missing; members come from the separate
			// clan_members array and are attached before handlers see the clan.
			if (data["clan_info"] != null)
			{
				ClanVO clan = JsonMapper.ToObject<ClanVO>(data["clan_info"].ToJson());
				clan.clan_members = JsonMapper.ToObject<List<ClanMemberVO>>(data["clan_members"].ToJson());
				if (GetClanInfoEvent!=null)
				{
					GetClanInfoEvent(clan);
				}
				GetClanInfoEvent = null;
			}
		}, null, "Error on getting clan info", true);
    }


    /// <summary>
    /// Create Clan for this player
    /// </summary>
	/// <param name="Callbacks">Callbacks</param>
    public void CreateClan(ClanVO clanInfo, params Action[] callbacks)
    {
        requestCallbacks = callbacks;
		
		// myClan is set before the reply, holding the player as the only member with Leader role;
		// the failure delegate in CreateClanCallback sets it back to null.
		myClan = clanInfo;
		myClan.clanMemberDictionary = new Dictionary<string, ClanMemberVO>();
		myClan.clanMemberDictionary[ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString()] = CreateSelfClanMemberVO(ClanRoleIDs.Leader);
		
		var request = new APICreateClan(clanInfo, CreateClanCallback);
    	NetworkManager.Instance.Send(request);
    }

	private ClanMemberVO CreateSelfClanMemberVO(ClanRoleIDs role)
	{
		return new ClanMemberVO()
		{
			role = (int)role,
			uuid = ApiHandleService<PlayerService>.Instance.player.user.uuid,
			username = ApiHandleService<PlayerService>.Instance.player.user.username,
			trophies = ApiHandleService<PlayerService>.Instance.player.user.Trophies
		};
	}

    private void CreateClanCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, 
									(data) => 
									{
										// The backend supplies the new clan's id. The creation
										// price is then taken off the player's soft_currency1
										// locally, so a price of 1000 leaves 1000 fewer coins.
										string clanID = data["clan_id"].ToString();
										myClan.id = clanID;
										
										ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(new PlayerRO { balance = new PlayerCurrencyRO { soft_currency1 = Singleton<BalanceService>.Instance.GetSoftCurrency1() - ApiHandleService<ClanService>.Instance.ClanCreatePrice } });
										
										SetMyClan(myClan);
									},
									() =>
									{
										myClan = null;
									},
									"Error on creating clan", true);
    }

	public ClanMemberVO GetClanMemberByID(string id)
	{
		// Logs and returns null when the id is not a member key.
		if (myClan.clanMemberDictionary.ContainsKey(id))
		{
			return myClan.clanMemberDictionary[id];
		}
		else
		{
			ConsoleLog.LogError("Couldn't find clan member with id  : " + id);
			return null;
		}
	}
	
	/// <summary>
	/// Row shape of the JSON read by SetInitialPendingRequests; LitJson maps by field name, so
	/// these names must match the JSON keys.
	/// </summary>
	public class PendingClanInfoVO
	{
		public string clan_id;
		public int user_id;
	}

	public void SetInitialPendingRequests(string data)
	{
		// Pending requests are tracked only while the player has no clan.
		if (!string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.clan_id))
			return;	
			
		List<PendingClanInfoVO> waitingForRequests =  JsonMapper.ToObject<List<PendingClanInfoVO>>(data);
		
		foreach (PendingClanInfoVO pendingClanInfo in waitingForRequests)
		{
			// A failure on one entry skips just that entry, and the rest are still added.
			try
			{
				AddWaitingForRequest(pendingClanInfo.clan_id);
			}
			catch (System.Exception)
			{
				continue;
			}
		}
	}

    /// <summary>
    /// Get Random Clan list
    /// </summary>
	/// <param name="Callbacks">Callbacks</param>
    public void GetRandomClans(Action[] callbacks)
    {
		requestCallbacks = callbacks;
		// Random listing and search share GetClansCallback, which stores the parsed clans for
		// ReceivedClanList.
		var request = new APIGetRandomClans(GetClansCallback);
 		NetworkManager.Instance.Send(request);
    }

    /// <summary>
    /// Search clan using a name
    /// </summary>
    public void SearchClans(string searchString, Action[] callbacks)
    {
		requestCallbacks = callbacks;
		var request = new APISearchClan(searchString, GetClansCallback);
    	NetworkManager.Instance.Send(request);
    }

    private void GetClansCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, (data) => 
		{
			List<ClanVO> clanList = JsonMapper.ToObject<List<ClanVO>>(data["clans"].ToJson());
			receivedClanList = clanList;
		}, null, "Error on getting clans", true);
    }


    /// <summary>
    /// Join a clan immediately
    /// </summary>
    public void JoinClanImmediately(ClanVO clan, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		// Stashed so the callback can pass this clan to SetMyClan on success; the failure delegate
		// clears it.
		receivedClanInfo = clan;
		var request = new APIJoinClanImmediately(clan.id, "undefined", JoinedClanImmediatelyCallback);
    	NetworkManager.Instance.Send(request);
    }

    private void JoinedClanImmediatelyCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, 
									() => 
									{
										SetMyClan(ReceivedClanInfo);
										myClan.clanMemberDictionary[ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString()] = CreateSelfClanMemberVO(ClanRoleIDs.Member);
									},
									() =>
									{
										receivedClanInfo = null;
									},
									"Error on joining clan immediately", true);
    }


    /// <summary>
    /// Send a request to join a clan
    /// </summary>
    public void JoinClanRequest(ClanVO clan, params Action[] callbacks)
    {
		// A second request to the same clan is refused locally: the error handler and a Fail
		// result run, and nothing is sent.
		if (waitingRequestClanIDs.Contains(clan.id))
		{
			HandleErrorCallback("Cannot send a join request to a clan that you already have a pending request!", string.Empty, null);
			RunCallback(APIRequestClass.BackendResult.Fail);
			return;
		}
		
		requestCallbacks = callbacks;
		receivedClanInfo = clan;
		var request = new APIJoinClanRequest(clan.id, "undefined", "Join request sent", JoinedClanRequestCallback);
    	NetworkManager.Instance.Send(request);
    }

    private void JoinedClanRequestCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, 
									() => 
									{
										ConsoleLog.Log("Join request sent!");
				
										// Recording the id lets ProcessWaitingForRequestMessages
										// react to that clan's answer.
										AddWaitingForRequest(ReceivedClanInfo.id);
									},
									() =>
									{
										receivedClanInfo = null;
									},
									"Error on sending join clan request", true);
    }
    
    public void AddWaitingForRequest(string clanID)
    {
    	// Only the first pending request joins the default room and subscribes the listener; later
    	// ones just add to the set, and a duplicate id leaves it unchanged.
    	if (waitingRequestClanIDs.Count == 0)
    	{
    		ChatManager.Instance.JoinChatRoom(ChatManager.Instance.defaultChatRoom, false);
    		ChatManager.Instance.ReceivedNewMessageEvent += ProcessWaitingForRequestMessages;
    	}
    	
    	waitingRequestClanIDs.Add(clanID);
    }
    
    public void RemoveWaitingForRequest(string clanID)
    {
    	if (waitingRequestClanIDs.Count == 1 && waitingRequestClanIDs.Contains(clanID))
    	{
    		ClearWaitingForRequests();
    	}
    	
    	waitingRequestClanIDs.Remove(clanID);
    }

    private void ClearWaitingForRequests()
    {
    	// Does nothing on an empty set; otherwise leaves the default room, unsubscribes and
    	// empties the set.
    	if (waitingRequestClanIDs.Count > 0 )
    	{
    		ChatManager.Instance.LeaveChatRoom(ChatManager.Instance.defaultChatRoom);
    		ChatManager.Instance.ReceivedNewMessageEvent -= ProcessWaitingForRequestMessages;
    		waitingRequestClanIDs.Clear();
    	}
    }
    
    private void ProcessWaitingForRequestMessages(ChatMessageVO chatMessage)
    {
    	// Skips messages with no parameters, outside the default room, or whose sender is not the
    	// player's uuid; parameters[0] holds the clan id, which must still be pending.
    	if (chatMessage.parameters.Count == 0 || chatMessage.room != ChatManager.Instance.defaultChatRoom || chatMessage.sender + string.Empty != ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString())
    		return;
    	
    	if (!waitingRequestClanIDs.Contains(chatMessage.parameters[0]))
    		return;
    	
    	if (chatMessage.type == ChatMessageTypes.joinImmediate || chatMessage.type == ChatMessageTypes.joinAccepted)
    	{
    		// An accepted or immediate join loads that clan as the player's own; the callback
    		// passed along adds the player as Member and raises JoinRequestAcceptedEvent with the
    		// clan name.
    		GetMyClanInfo(chatMessage.parameters[0], new Action[1]{()=>
    		 {
				myClan.clanMemberDictionary[ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString()] = CreateSelfClanMemberVO(ClanRoleIDs.Member);
				if (JoinRequestAcceptedEvent != null)
					JoinRequestAcceptedEvent(myClan.clan_name);
    		 }});
    		ClearWaitingForRequests();
    	}
    	else if (chatMessage.type == ChatMessageTypes.reject)
    	{
    		// A rejection drops only that clan from the pending set.
    		RemoveWaitingForRequest(chatMessage.parameters[0]);
    	}
    }


    /// <summary>
    /// Edit clan information ( for the clans which the user is owner of)
    /// </summary>
    public void EditClan(ClanVO clanInfo, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		// The edits reach myClan only through EditClanCallback, after the backend accepts them.
		receivedClanInfo = clanInfo;
		var request = new APIEditClanInformation(clanInfo, EditClanCallback);
    	NetworkManager.Instance.Send(request);
    }

    private void EditClanCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, 
									() => 
									{
										myClan.UpdateClanInfo(ReceivedClanInfo);
										RaiseChangedClanState();
									},
									() =>
									{
										receivedClanInfo = null;
									},
									"Error on editing clan info", true);
    }


    /// <summary>
    /// Change a clan member's role
    /// </summary>
    public void ChangeMemberRole(string uuid, int oldRoleID, int newRoleID, string username, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		waitingCallbacks = 2;
		
		string message = "clan_chat_promotion";
		string type = ChatMessageTypes.changedMemberRole;
		// A larger new role ID picks the demotion message: 2 to 1 gives clan_chat_promotion, 1 to
		// 3 gives clan_chat_demotion, and an unchanged ID stays a promotion.
		if (oldRoleID < newRoleID)
		{
			message = "clan_chat_demotion";
		}
		
		// Fills ChatManager's message template sent with the request; the new role id goes in
		// quotes as the parameter.
		string msg = ChatManager.Instance.messageFormat;
		msg = msg.Replace("%MESSAGE%", message);
		msg = msg.Replace("%NAME%", username);
		msg = msg.Replace("%ID%", uuid);
		msg = msg.Replace("%PARAMS%", '"' + newRoleID.ToString() + '"');
		msg = msg.Replace("%TYPE%", type);
		msg = msg.Replace("%SAVE%", "1");
		
		var request = new APIChangeClanMemberRole(MyClan.id, uuid, newRoleID, msg, ChangeMemberRoleCallback);
    	NetworkManager.Instance.Send(request);
    }

    private void ChangeMemberRoleCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, () => 
		{
			// On success the whole clan is fetched again, and the same requestCallbacks are handed
			// on to that fetch.
			GetMyClanInfo(MyClan.id, requestCallbacks);
		}, null, "Error on changing clan member role", true);
    }


    /// <summary>
    /// The member leaves clan
    /// </summary>
    public void LeaveClan(params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		// Leaving uses the same backend call as kicking, with the player as the removed member.
		RemoveMemberFromClan(myClan.id, ApiHandleService<PlayerService>.Instance.player.user.username, ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString(), LeaveClanCallback);
    }

    private void LeaveClanCallback(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
		ProcessBackendResponse(backendResult, backendData, () => 
		{
			ClearClanInfo();
			RaiseChangedClanState();
		}, null, "Error on leaving clan", true);
    }
    
    private void ClearClanInfo()
    {
		// Clan fields and the room are reset only when a clan is held, but the kick-out listener
		// is always removed; removing a handler that was never added has no effect on a C# event.
		if (MyClan != null)
		{
			ApiHandleService<PlayerService>.Instance.player.user.clan_id = BaseUserService.ClanID = null;
			ChatManager.Instance.LeaveChatRoom(myClan.id);

			myClan = null;
		}

		ChatManager.Instance.ReceivedNewMessageEvent -= ListenToKickOutMessage;
    }

    /// <summary>
    /// Exclude a member from the clan ( For clan owner  )
    /// </summary>
    public void KickFromClan(string uuid, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		// The username comes from the member dictionary, so uuid must be a current member key.
		RemoveMemberFromClan(myClan.id, myClan.clanMemberDictionary[uuid].username, uuid, (APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request) =>
		{
			
			ProcessBackendResponse(backendResult, backendData,
										() => 
										{
											// The kickOut message carries the quoted uuid, which
											// ListenToKickOutMessage compares with the receiving
											// player's uuid; the member is then dropped locally.
											ChatManager.Instance.SayToChat("KICKED OUT", '"' + uuid + '"', myClan.id, ChatMessageTypes.kickOut, false);
											myClan.clanMemberDictionary.Remove(uuid);	
										},
										null, "Error on kicking from clan", true);
		});
    }

    private void RemoveMemberFromClan(string clanID, string username, string uuid, APIRequestClass.ServiceCallbackAction callback)
    {
		// Same template as role changes, with the leave type and no parameters.
		string msg = ChatManager.Instance.messageFormat;
		msg = msg.Replace("%MESSAGE%", "User left the clan");
		msg = msg.Replace("%NAME%", username);
		msg = msg.Replace("%ID%", uuid);
		msg = msg.Replace("%PARAMS%", string.Empty);
		msg = msg.Replace("%TYPE%", ChatMessageTypes.leave);
		msg = msg.Replace("%SAVE%", "1");

		var request = new APILeaveClan(clanID, uuid, msg, callback);
		NetworkManager.Instance.Send(request);
    }

    /// <summary>
    /// Accept a member request to join this clan ( For clans which the user is owner of ) 
    /// </summary>
    public void AcceptJoinRequest(string uuid, string timestamp, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		
		var acceptRequest = new APIAcceptJoinClanRequest(myClan.id, uuid, timestamp, 
													(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request) => 
													{
														ProcessBackendResponse(backendResult, backendData, 
																					() => 
																					{
																						// The timestamp identifies the join request message
																						// to remove from clan chat.
																						ChatManager.Instance.SayToChat("ACCEPTED", '"' + timestamp + '"', myClan.id, ChatMessageTypes.joinMessageRemoved, false);
																					},
																					() =>
																					{
																						// Failures with a code in
																						// removeJoinClanMessageErrors record the code and
																						// still remove the request message; other failures
																						// leave it in chat.
																						if (removeJoinClanMessageErrors.Contains(request.ResponseCode))
																						{
																							currentErrorCode = request.ResponseCode;
																							ChatManager.Instance.SayToChat("ACCEPTED", '"' + timestamp + '"', myClan.id, ChatMessageTypes.joinMessageRemoved, false);
																						}
																					},
																					"Error on accepting join request", true);
													});
    	NetworkManager.Instance.Send(acceptRequest);
    }


    /// <summary>
    /// Reject a member request to join this clan ( For clans which the user is owner of ) 
    /// </summary>
    public void RejectJoinRequest(string uuid, string timestamp, params Action[] callbacks)
    {
		requestCallbacks = callbacks;
		
		var rejectRequest = new APIRejectClanRequest(myClan.id, uuid, timestamp, 
												(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request) =>
												{
													ProcessBackendResponse(backendResult, backendData, () => 
																								{
																									// Only a successful reject removes the request
																									// message.
																									ChatManager.Instance.SayToChat("REJECTED", '"' + timestamp + '"', myClan.id, ChatMessageTypes.joinMessageRemoved, false);
																								},
																								null, "Error on rejecting join request", true);
												});
    	NetworkManager.Instance.Send(rejectRequest);
    }


	private void RaiseChangedClanState()
	{
		if (ChangedStateEvent!=null)
			ChangedStateEvent();
	}

	public delegate void ClanStateChangeHandler();		
	public event ClanStateChangeHandler KickedOutEvent;
	public event ClanStateChangeHandler ChangedStateEvent;
}
