/*
 * Runs a two-tab friends dialog: a Facebook invite list with search, select-all and a reward
 * total, and a list of friends who already play, with stamina requests. Login through
 * DoFacebookLogin or OnFacebookInitialFinish ends by calling InitialFacebookFriendData,
 * InitialInviteFriendObjAllList, ShowInviteList and the InitialPlayerFriendObjAllList coroutine in
 * that order; the later steps read the lists the first one fills. Invite rows are recycled by a
 * LoopScrollRect and read visibleInviteUsers by scroll index, while selection lives on the
 * SocialPlayerRO objects. SetPanelShow switches panels, and invite and stamina results come back
 * as FBResult JSON parsed into InviteResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LondonFriendsDialog : TabBaseDialogClass
{
	[Header("Tab invite all friends")]
	public GameObject pnlFacebookLogin;
	public GameObject inviteFriends;
	public GameObject loading;
	public GameObject friendListParent;
	public GameObject btnSelectAll;
	public Text txtSelectedCount;
	public Text txtFooter;
	/// <summary>
	/// Recomputed by RefreshTextSelectedCount as the number of selected users not yet invited, then
	/// multiplied by prizeInvite for the reward text.
	/// </summary>
	private int totalInviteSelect;
	public Text txtTotalPrizeInvite;
	public Text txtJoined;
	public Text txtInvited;
	public Image progressInvited1;
	public Image progressInvited2;
	public Image progressInvited3;
	public Image progressJoined1;
	public Image progressJoined2;
	public Image progressJoined3;
	/// <summary>
	/// Thresholds that split each progress display into three bars covering 0–3, 3–10 and 10–100;
	/// counts of 100 or more fill all three.
	/// </summary>
	private int maxStep1 = 3;
	private int maxStep2 = 10;
	private int maxStep3 = 100;
	/// <summary>
	/// Applied by UpdateVisibleUsers; when empty, every invitable user is shown.
	/// </summary>
	private string filterstring = string.Empty;
	private string lastSearchName = string.Empty;
	/// <summary>
	/// When set, GetPlayerFriendFacebookData returns 15 placeholder players named a0 to a14 instead
	/// of the service's friend list.
	/// </summary>
	protected bool isTest;
	public int prizeInvite;
	/// <summary>
	/// Set in Closed; ShowInviteList then skips select-all and the panel switch, so callbacks that
	/// arrive after closing do not re-show the invite list.
	/// </summary>
	private bool isClosing;

	[Header("Tab friendslist and send stamina")]
	public GameObject friendPlayerListParent;
	public GameObject friendPlayerItemPrefab;
	public GameObject friendPlayerInviteItemPrefab;
	public GameObject friendPlayerLoginFacebookDummyContainer;
	public GameObject friendPlayerFooter;
	public GameObject friendPlayerMainContainer;
	public LoopScrollRect friendsInviteLoopScroll;
	private int currentInitalInviteFriend;
	/// <summary>
	/// At most 15 not-yet-invited users (see GetInvitableFriendFacebookData); visibleInviteUsers is
	/// the filtered copy that scroll rows index into, and inviteItems holds the row components
	/// currently alive.
	/// </summary>
	protected List<SocialPlayerRO> inviteFriendUserAll;
	protected List<PlayerRO> playerFriendUserAll;
	private List<SocialPlayerRO> visibleInviteUsers;
	private List<CFacebookFriendItem> inviteItems = new List<CFacebookFriendItem>();
	private SelectAllButtonMode currentBtnSelectAllButtonMode;
	private bool inProcessSelectAll;

	private Dictionary<string, SelectInvite> selectInviteObjDict = new Dictionary<string, SelectInvite>();

	private int recordPerRound = 10;

	/// <summary>
	/// Rows of the friends tab plus the player's own row, kept in sorted order; once non-empty, the
	/// coroutine does not build rows again.
	/// </summary>
	private List<GameObject> playerFriendObjAllList = new List<GameObject>();
	public List<CFacebookPlayerFriendItem> friendsGamersListItems;
	/// <summary>
	/// Maps a Facebook id to its row so an avatar callback can find it; Dictionary.Add throws if
	/// the same id is added twice.
	/// </summary>
	private Dictionary<string, CFacebookPlayerFriendItem> picturePlayerFriendCallbackList = new Dictionary<string, CFacebookPlayerFriendItem>();

	/// <summary>
	/// Starts as None, so the first SetPanelShow call with a real status always takes effect.
	/// </summary>
	protected ShowStatus currentShowStatus = ShowStatus.None;

	/// <summary>
	/// Users sent in the latest app request; they are marked invited only when OnInviteCallback
	/// reports recipients.
	/// </summary>
	private List<SocialPlayerRO> lastInviteList = new List<SocialPlayerRO>();

	public static LondonFriendsDialog Init()
	{
		return Init<LondonFriendsDialog>("FriendsDialog");
	}

	/// <summary>
	/// Loads the same "FriendsDialog" prefab with the given dialog set; contentPrefab is not passed
	/// on.
	/// </summary>
	public static LondonFriendsDialog Init(MainDialogsSet ds, string contentPrefab = "")
	{
		return Init<LondonFriendsDialog>("FriendsDialog", ds);
	}

	/// <summary>
	/// The instance is created inactive, so the caller decides when it appears.
	/// </summary>
	public static LondonFriendsDialog GetDialog()
	{
		var prefabName = "FriendsDialog";
		LondonFriendsDialog instantiate = Util.CreatePrefab<LondonFriendsDialog>(prefabName, null);
		instantiate.gameObject.SetActive(false);
		return instantiate;
	}

	/// <summary>
	/// When the SDK starts and the user is logged in, shows the loader and fetches Facebook user
	/// data only if no invitable friends are cached; with a cached list it calls
	/// OnFacebookLoginFinish(true) directly. A logged-out user or a failed start leads to the login
	/// panel.
	/// </summary>
	protected void OnFacebookInitialFinish(bool resultCallback)
	{
		if (resultCallback)
		{
			if (FacebookHelper.Instance.IsLoggedIn())
			{
				OpenLoadingDialog("LondonLoader");
				SetPanelShow(ShowStatus.Loading);
				if (!HasInvitableFriends())
				{
					FacebookHelper.Instance.GetUserData(false, 5000, true, false, false, false, false, OnFacebookLoginFinish);
				}
				else
				{
					OnFacebookLoginFinish(true);
				}
			}
			else
			{
				SetPanelShow(ShowStatus.FacebookLogin);
			}
		}
		else
		{
			CloseLoadingDialog();
			SetPanelShow(ShowStatus.FacebookLogin);
			ConsoleLog.LogError("LondonFriendsDialog >> OnFacebookInitialFinish >> resultCallback = false");
		}
	}

	/// <summary>
	/// Only switches to the loading panel.
	/// </summary>
	public void DoFacebookLogOut()
	{
		SetPanelShow(ShowStatus.Loading);
	}

	/// <summary>
	/// On success runs the same four build steps as OnFacebookLoginFinish's final branch, without
	/// loading backend data first. On failure it shows the login panel and the service's error
	/// message; OpenWarningDialog is passed on as the warning callback and closes the loader before
	/// the warning appears.
	/// </summary>
	public void DoFacebookLogin()
	{
		OpenLoadingDialog("LondonLoader");
		SetPanelShow(ShowStatus.Loading);
		Singleton<AnalyticsEventReporter>.Instance.FacebookLoginStart("FriendsDialog");
		ApiHandleService<FacebookService>.Instance.FacebookLogin(delegate
		{
			Singleton<AnalyticsEventReporter>.Instance.FacebookLoginSuccess("FriendsDialog");
			ConsoleLog.LogFormat("LondonFriendsDialog >> Start Show List >> PlayerService.Instance.player.user.fb_id = {0}", ApiHandleService<PlayerService>.Instance.player.user.facebook_id);
			InitialFacebookFriendData();
			InitialInviteFriendObjAllList();
			ShowInviteList(string.Empty);
			StartCoroutine(InitialPlayerFriendObjAllList());
			CloseLoadingDialog();
		}, delegate
		{
			CloseLoadingDialog();
			SetPanelShow(ShowStatus.FacebookLogin);
			Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<FacebookService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		}, OpenWarningDialog);
	}

	private void OpenWarningDialog(string content, Action yesCallback, Action noCallback)
	{
		CloseLoadingDialog();
		Singleton<FacebookManager>.Instance.OpenWarningDialog(content, yesCallback, noCallback);
	}

	/// <summary>
	/// Compares the id just read from Facebook with the one stored on the player's account. An
	/// empty stored id only closes the loader, a different id calls ClearUserAndKick(false), and a
	/// match loads backend data, then friends, then builds both tabs. Any exception closes the
	/// loader and is logged.
	/// </summary>
	private void OnFacebookLoginFinish(bool resultCallback)
	{
		try
		{
			if (resultCallback)
			{
				ConsoleLog.LogFormat("LondonFriendsDialog >> OnFacebookLoginFinish >> Call  SaveFacebookIdToBackEnd, facebookid = '{0}', uuid : '{1}'", Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId, ApiHandleService<PlayerService>.Instance.player.user.uuid);
				// Both the service and ClientSetting receive the Facebook id before the
				// comparison, so it is stored on every branch below.
				ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook = Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId;
				ClientSetting.Instance.InitialFacebookID = ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook;
				if (string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.facebook_id))
				{
					ConsoleLog.Log("LondonFriendsDialog >> call SaveFacebookIdToBackEnd , PlayerService.Instance.player.user.fb_id is empty");
					CloseLoadingDialog();
				}
				else if (!ApiHandleService<PlayerService>.Instance.player.user.facebook_id.Equals(Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId))
				{
					ConsoleLog.LogFormat("LondonFriendsDialog >> PlayerService.Instance.player.user.fb_id is empty");
					Singleton<FacebookManager>.Instance.ClearUserAndKick(false);
					CloseLoadingDialog();
				}
				else
				{
					// The second delegate given to LoadFriends and the second delegate of
					// LoadFacebookBackendData are empty.
					ApiHandleService<FacebookService>.Instance.LoadFacebookBackendData(delegate
					{
						ApiHandleService<LevelService>.Instance.LoadFriends(new Action[]
						{

							delegate
							{
								ConsoleLog.LogFormat("LondonFriendsDialog >> Start Show List >> PlayerService.Instance.player.user.fb_id = {0}", ApiHandleService<PlayerService>.Instance.player.user.facebook_id);
								CloseLoadingDialog();
								InitialFacebookFriendData();
								InitialInviteFriendObjAllList();
								ShowInviteList(string.Empty);
								StartCoroutine(InitialPlayerFriendObjAllList());
							},

							delegate
							{
							}
						});
					},
					delegate
					{
					});
				}
			}
			else
			{
				CloseLoadingDialog();
				SetPanelShow(ShowStatus.FacebookLogin);
				ConsoleLog.LogError("LondonFriendsDialog >> OnFacebookLoginFinish >> resultCallback = false");
			}
		}
		catch (Exception ex)
		{
			CloseLoadingDialog();
			ConsoleLog.LogErrorFormat("LondonFriendsDialog >> Error >> Err :{0}\n StackTrace :{1}", new object[]
			{
				ex.Message,
				ex.StackTrace
			});
		}
	}

	/// <summary>
	/// Debounces the search box: SearchInviteData waits 0.5 seconds before applying the name as the
	/// filter.
	/// </summary>
	public void DoFilterData(string name)
	{
		StopCoroutine(SearchInviteData(lastSearchName));
		StartCoroutine(SearchInviteData(name));
		lastSearchName = name;
	}

	private IEnumerator SearchInviteData(string name)
	{
		yield return new WaitForSeconds(0.5f);
		filterstring = name;
		UpdateVisibleUsers();
	}

	/// <summary>
	/// Needs inviteFriendUserAll filled by InitialFacebookFriendData; refreshes the count text,
	/// then creates the scroll if it does not exist yet.
	/// </summary>
	protected void InitialInviteFriendObjAllList()
	{
		totalInviteSelect = inviteFriendUserAll.Count;
		RefreshTextSelectedCount();
		InitialInviteFriend();
	}

	protected void InitialFacebookFriendData()
	{
		inviteFriendUserAll = GetInvitableFriendFacebookData();
		playerFriendUserAll = GetPlayerFriendFacebookData();
	}

	/// <summary>
	/// The loop scroll is set up only once; later list changes reach it through UpdateEntriesSource
	/// in UpdateVisibleUsers.
	/// </summary>
	private void InitialInviteFriend()
	{
		if (!friendsInviteLoopScroll.Initialized)
		{
			friendsInviteLoopScroll.InitLoopScrollSinglePrefab("FriendItem", 10, inviteFriendUserAll.Count, EntryInstantiated, EntryDestroyed);
		}
	}

	/// <summary>
	/// Filtering is a case-insensitive substring match on the name, and users with an empty name
	/// drop out whenever a filter is set. Example: filter "an" keeps "Anna" and "Dan" but not
	/// "Bob". The scroll is then told the new row count.
	/// </summary>
	private void UpdateVisibleUsers()
	{
		if (inviteFriendUserAll == null)
		{
			visibleInviteUsers = new List<SocialPlayerRO>();
		}
		else if (string.IsNullOrEmpty(filterstring))
		{
			visibleInviteUsers = new List<SocialPlayerRO>(inviteFriendUserAll);
		}
		else
		{
			visibleInviteUsers = new List<SocialPlayerRO>();
			foreach (SocialPlayerRO current in inviteFriendUserAll)
			{
				if (!string.IsNullOrEmpty(current.name) && current.name.ToLower().Contains(filterstring.ToLower()))
				{
					visibleInviteUsers.Add(current);
				}
			}
		}
		friendsInviteLoopScroll.UpdateEntriesSource(visibleInviteUsers.Count);
	}

	/// <summary>
	/// The row is registered before the range check, so EntryDestroyed can always remove it; only
	/// rows whose index falls inside visibleInviteUsers get a user, the prize and the selection
	/// handler.
	/// </summary>
	private void EntryInstantiated(GameObject obj)
	{
		var inviteItem = obj.GetComponent<CFacebookFriendItem>();
		inviteItems.Add(inviteItem);
		if (visibleInviteUsers == null || visibleInviteUsers.Count <= inviteItem.ScrollIndex)
		{
			return;
		}
		var f = visibleInviteUsers[inviteItem.ScrollIndex];
		inviteItem.SetUser(f);
		inviteItem.SetPrizeInvite(prizeInvite);
		inviteItem.OnSelectionChanged += OnToggleFriendChange;
	}

	private bool HasInvitableFriends()
	{
		return inviteFriendUserAll != null && inviteFriendUserAll.Count > 0;
	}

	/// <summary>
	/// Sets the flag on every user in the full list, including users hidden by the filter and users
	/// already invited, then refreshes the button, checkmarks and count.
	/// </summary>
	private void SelectAll(bool selected)
	{
		if (inviteFriendUserAll == null)
		{
			return;
		}
		foreach (SocialPlayerRO current in inviteFriendUserAll)
		{
			current.selected = selected;
		}
		OnSelectionChanged();
	}

	/// <summary>
	/// Runs after any selection change: button mode first, then visible checkmarks, then the count
	/// and reward text.
	/// </summary>
	private void OnSelectionChanged()
	{
		UpdateSelectButtonStatus();
		UpdateVisibleItemsCheckmark();
		RefreshTextSelectedCount();
	}

	private void UpdateVisibleItemsCheckmark()
	{
		if (inviteItems == null)
		{
			return;
		}
		foreach (CFacebookFriendItem current in inviteItems)
		{
			current.UpdateCheckmark();
		}
	}

	/// <summary>
	/// Invited users are not counted even when flagged. Example: 5 selected users of whom 2 are
	/// invited give 3.
	/// </summary>
	private int GetSelectedCount()
	{
		if (inviteFriendUserAll == null)
		{
			return 0;
		}
		var selectedCount = 0;
		foreach (SocialPlayerRO current in inviteFriendUserAll)
		{
			if (current.selected && !current.invited)
			{
				selectedCount++;
			}
		}
		return selectedCount;
	}

	/// <summary>
	/// Unsubscribing keeps a recycled row from raising its selection event into this dialog a
	/// second time.
	/// </summary>
	private void EntryDestroyed(GameObject obj)
	{
		var inviteItem = obj.GetComponent<CFacebookFriendItem>();
		inviteItems.Remove(inviteItem);
		inviteItem.OnSelectionChanged -= OnToggleFriendChange;
	}

	/// <summary>
	/// Waits one frame, then builds rows only if none exist. Each row starts from the Facebook
	/// name, id and avatar; a matching service friend replaces the name with its username and sets
	/// the level from experience, otherwise the level is 1 and the buttons are disabled. The
	/// player's own row is appended, then everything is sorted.
	/// </summary>
	private IEnumerator InitialPlayerFriendObjAllList()
	{
		yield return null;
		if (playerFriendObjAllList.Count == 0)
		{
			friendsGamersListItems.Clear();
			for (var i = 0; i < playerFriendUserAll.Count; i++)
			{
				var friendItemObj = (GameObject)Instantiate(friendPlayerItemPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
				friendItemObj.transform.SetParent(friendPlayerListParent.transform);
				friendItemObj.transform.localScale = new Vector3(1f, 1f, 1f);
				friendItemObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
				var friendItem = friendItemObj.GetComponent<CFacebookPlayerFriendItem>();

				friendItem.FriendName = playerFriendUserAll[i].user.FacebookPlayer.name;
				friendItem.FacebookID = playerFriendUserAll[i].user.FacebookPlayer.id;
				friendItem.SetSpriteFriend(playerFriendUserAll[i].user.FacebookPlayer.Avatar);
				friendItem.requestButtonText.text = Util.GetWord("request", "Request");
				// The lambda reads i during Find itself, which runs inside this loop pass, so it
				// sees the current index.
				var playerFriend = SocialFriendsService.Instance.friends.Find(f => f.user.facebook_id == playerFriendUserAll[i].user.FacebookPlayer.id);
				if (playerFriend != null)
				{
					if (!string.IsNullOrEmpty(playerFriend.user.username))
					{
						friendItem.FriendName = playerFriend.user.username;
					}
					friendItem.playerFriendVO = playerFriend;
					friendItem.FriendLevel = UserService.Instance.GetUserLevelVOByExp(playerFriend.user.Exp).user_level;
					friendItem.InitButtons();
				}
				else
				{
					friendItem.FriendLevel = 1;
					friendItem.DisableButtons();
				}
				picturePlayerFriendCallbackList.Add(playerFriendUserAll[i].user.FacebookPlayer.id, friendItem);
				friendItemObj.SetActive(true);
				playerFriendObjAllList.Add(friendItemObj);
				friendsGamersListItems.Add(friendItem);
			}
			GetPlayerFacebookUser();
			SortPlayerFriend();
			CFacebookPlayerFriendItem inviteItem = friendPlayerInviteItemPrefab.GetComponent<CFacebookPlayerFriendItem>();
			inviteItem.amountRewardInvite.text = "+" + GameConfig.Instance.FacebookInviteReward;
            inviteItem.friendJoinText.text = Util.GetWord("FriendDialog_friendTab_invite_item_text", "when your friend joins");
            inviteItem.inviteButtonLabel.text = Util.GetWord("FriendDialog_friendTab_invite_item_button", "Invite");
            // The invite row sits after all friend rows. The count plus two leaves room for the
            // player's own row, which is appended after the friends.
            inviteItem.Sequence = (playerFriendUserAll.Count + 2);
		}
	}

	/// <summary>
	/// Builds the player's own row: orange background, white name, request button hidden, keyed by
	/// the player's facebook_id so the avatar fetched here can be placed by
	/// GetPlayerFriendTextureCallback.
	/// </summary>
	private void GetPlayerFacebookUser()
	{
		var obj = (GameObject)Instantiate(friendPlayerItemPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		obj.transform.SetParent(friendPlayerListParent.transform);
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		obj.GetComponent<RectTransform>().localPosition = Vector3.zero;
		var playerItem = obj.GetComponent<CFacebookPlayerFriendItem>();
		playerItem.FriendName = ApiHandleService<PlayerService>.Instance.player.user.username;
		playerItem.requestButton.gameObject.SetActive(false);
		Color rowColor = new Color32(255, 163, 0, 203);
		playerItem.GetComponent<Image>().color = rowColor;
		Color nameColor = new Color32(255, 255, 255, 255);
		playerItem.txtFriendName.color = nameColor;
		playerItem.FriendLevel = UserService.Instance.GetUserLevelVOByExp(UserService.Instance.Exp).user_level;
		picturePlayerFriendCallbackList.Add(ApiHandleService<PlayerService>.Instance.player.user.facebook_id, playerItem);
		obj.SetActive(true);
		playerFriendObjAllList.Add(obj);
		friendsGamersListItems.Add(playerItem);
		playerItem.InitButtons();
		FacebookHelper.Instance.GetFacebookUserData().GetPictureTexture(false, GetPlayerFriendTextureCallback);
	}

	/// <summary>
	/// Sequence is 1-based, and the sibling index is set to match the list so the layout shows the
	/// sorted order.
	/// </summary>
	private void ReArrangePlayerFriends()
	{
		for (var i = 0; i < playerFriendObjAllList.Count; i++)
		{
			var friendItem = playerFriendObjAllList[i].GetComponent<CFacebookPlayerFriendItem>();
			friendItem.Sequence = i + 1;
			playerFriendObjAllList[i].transform.SetSiblingIndex(i);
		}
	}

	private int CompareFacebookUser(CFacebookPlayerFriendItem f1, CFacebookPlayerFriendItem f2)
	{
		return Convert.ToInt16(f1.FriendLevel < f2.FriendLevel);
	}

	private void SortPlayerFriend()
	{
		ConsoleLog.Log("SortPlayerFriend");
		playerFriendObjAllList.Sort(CompareFacebookFriendObj);
		ReArrangePlayerFriends();
	}

	/// <summary>
	/// Higher level comes first, then names in ascending order. Example: levels 5 and 3 give 3 - 5
	/// = -2, so the level-5 row sorts first.
	/// </summary>
	private int CompareFacebookFriendObj(GameObject f1, GameObject f2)
	{
		var order = 0;
		var item1 = f1.GetComponent<CFacebookPlayerFriendItem>();
		var item2 = f2.GetComponent<CFacebookPlayerFriendItem>();
		order = item2.FriendLevel - item1.FriendLevel;
		if (order == 0)
		{
			order = item1.FriendName.CompareTo(item2.FriendName);
		}
		return order;
	}

	/// <summary>
	/// Casts the texture to Texture2D and builds a centred sprite covering the whole image; an id
	/// that was never registered makes the dictionary lookup throw KeyNotFoundException.
	/// </summary>
	private void GetPlayerFriendTextureCallback(string fbid, Texture texture)
	{
		Sprite sprite = Sprite.Create((Texture2D)texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		picturePlayerFriendCallbackList[fbid].SetSpriteFriend(sprite);
	}

	/// <summary>
	/// Drops names the service already records as invited; a list longer than 15 is cut to a random
	/// 15, while 15 or fewer keep their order.
	/// </summary>
	private List<SocialPlayerRO> GetInvitableFriendFacebookData()
	{
		var list = new List<SocialPlayerRO>();
		var invitableFriends = SocialFriendsService.Instance.invitableFriends;
		foreach (SocialPlayerRO current in invitableFriends)
		{
			if (!ApiHandleService<FacebookService>.Instance.IsInvitedFriend(current.name))
			{
				list.Add(current);
			}
		}
		if (list.Count > 15)
		{
			list = GetInvitableFriendsRandomly(list);
		}
		return list;
	}

	private List<SocialPlayerRO> GetInvitableFriendsRandomly(List<SocialPlayerRO> friends)
	{
		// Ordering by random keys shuffles the list, and Take(15) keeps the first 15.
		var random = new System.Random();
		return friends.OrderBy((SocialPlayerRO f) => random.Next()).Take(15).ToList();
	}

	private List<PlayerRO> GetPlayerFriendFacebookData()
	{
		List<PlayerRO> result;
		if (isTest)
		{
			var testFriendCount = 15;
			result = new List<PlayerRO>();
			for (var i = 0; i < testFriendCount; i++)
			{
				var playerRO = new PlayerRO();
				playerRO.user.FacebookPlayer.name = string.Format("a{0}", i);
				result.Add(playerRO);
			}
		}
		else
		{
			result = SocialFriendsService.Instance.friends;
		}
		return result;
	}

	/// <summary>
	/// Applies the filter at once, with no debounce; unless the dialog is closing, it then selects
	/// every user, shows the invite panel and refreshes progress.
	/// </summary>
	protected void ShowInviteList(string name)
	{
		filterstring = name;
		UpdateVisibleUsers();
		if (!isClosing)
		{
			SelectAll(true);
			SetPanelShow(ShowStatus.InviteList);
			RefreshProgressJoinedData();
		}
	}

	/// <summary>
	/// Example: prizeInvite 50 and 3 selected users show "3 selected" and "+150".
	/// </summary>
	private void RefreshTextSelectedCount()
	{
		totalInviteSelect = GetSelectedCount();
		txtSelectedCount.text = string.Format(Util.GetWord("text_selected", "{0} selected"), totalInviteSelect);
		txtTotalPrizeInvite.text = string.Format("+{0}", prizeInvite * totalInviteSelect);
	}

	/// <summary>
	/// Does nothing when the status is unchanged; None reaches the error branch and leaves the
	/// panels as they are.
	/// </summary>
	public void SetPanelShow(ShowStatus showStatus)
	{
		if (currentShowStatus != showStatus)
		{
			if (showStatus == ShowStatus.Loading)
			{
				currentShowStatus = ShowStatus.Loading;
				ConsoleLog.Log("LondonFriendsDialog >> SetPanelShow >> ShowStatus.Loading");
				loading.SetActive(true);
				pnlFacebookLogin.SetActive(false);
				tabButtonsContainer.SetActive(true);
				inviteFriends.SetActive(false);
				friendPlayerLoginFacebookDummyContainer.SetActive(false);
				friendPlayerFooter.SetActive(true);
				friendPlayerMainContainer.SetActive(false);
			}
			else if (showStatus == ShowStatus.FacebookLogin)
			{
				currentShowStatus = ShowStatus.FacebookLogin;
				ConsoleLog.Log("LondonFriendsDialog >> SetPanelShow >> ShowStatus.FacebookLogin");
				pnlFacebookLogin.SetActive(true);
				tabButtonsContainer.SetActive(false);
				inviteFriends.SetActive(false);
				loading.SetActive(false);
				friendPlayerLoginFacebookDummyContainer.SetActive(true);
				friendPlayerFooter.SetActive(false);
				friendPlayerMainContainer.SetActive(false);
			}
			else if (showStatus == ShowStatus.InviteList)
			{
				currentShowStatus = ShowStatus.InviteList;
				ConsoleLog.Log("LondonFriendsDialog >> SetPanelShow >> ShowStatus.InviteList");
				inviteFriends.SetActive(true);
				pnlFacebookLogin.SetActive(false);
				tabButtonsContainer.SetActive(true);
				loading.SetActive(false);
				friendPlayerLoginFacebookDummyContainer.SetActive(false);
				friendPlayerFooter.SetActive(true);
				friendPlayerMainContainer.SetActive(true);
			}
			else
			{
				ConsoleLog.LogError("LondonFriendsDialog >> SetPanelShow >> Wrong ShowStatus type");
			}
		}
	}

	/// <summary>
	/// The invited figure includes joined friends. Example: 4 pending invites and 2 joined give
	/// "Invited 6" and "Joined 2/6", so the joined first bar fills to 2 / 3 = 0.67.
	/// </summary>
	public void RefreshProgressJoinedData()
	{
		var joinedFriendCount = ApiHandleService<FacebookService>.Instance.GetJoinedFriendCount();
		var invitedFriendCount = ApiHandleService<FacebookService>.Instance.GetInvitedFriendCount() + joinedFriendCount;
		var totalFriend = FacebookHelper.Instance.totalFriend;
		txtInvited.text = string.Format(Util.GetWord("text_invited", "Invited {0}/{1} friends"), invitedFriendCount, totalFriend);
		txtJoined.text = string.Format(Util.GetWord("text_joined", "Joined {0}/{1} friends"), joinedFriendCount, invitedFriendCount);
		var invitedFill = 0f;
		var joinedFill = 0f;
		if (invitedFriendCount < maxStep1)
		{
			invitedFill = invitedFriendCount / (float)maxStep1;
			progressInvited1.fillAmount = invitedFill;
			progressInvited2.fillAmount = 0f;
			progressInvited3.fillAmount = 0f;
		}
		else if (invitedFriendCount < maxStep2)
		{
			// Example: 5 invited gives (5 - 3) / 7 = 0.29 on the second bar, with the first bar
			// full.
			invitedFill = (invitedFriendCount - maxStep1) / (float)(maxStep2 - maxStep1);
			progressInvited1.fillAmount = 1f;
			progressInvited2.fillAmount = invitedFill;
			progressInvited3.fillAmount = 0f;
		}
		else if (invitedFriendCount < maxStep3)
		{
			// Example: 40 invited gives (40 - 10) / 90 = 0.33 on the third bar, with the first two
			// full.
			invitedFill = (invitedFriendCount - maxStep2) / (float)(maxStep3 - maxStep2);
			progressInvited1.fillAmount = 1f;
			progressInvited2.fillAmount = 1f;
			progressInvited3.fillAmount = invitedFill;
		}
		else
		{
			invitedFill = 1f;
			progressInvited1.fillAmount = 1f;
			progressInvited2.fillAmount = 1f;
			progressInvited3.fillAmount = 1f;
		}
		// Joined bars use the same thresholds as invited bars.
		if (joinedFriendCount < maxStep1)
		{
			joinedFill = joinedFriendCount / (float)maxStep1;
			progressJoined1.fillAmount = joinedFill;
			progressJoined2.fillAmount = 0f;
			progressJoined3.fillAmount = 0f;
		}
		else if (joinedFriendCount < maxStep2)
		{
			joinedFill = (joinedFriendCount - maxStep1) / (float)(maxStep2 - maxStep1);
			progressJoined1.fillAmount = 1f;
			progressJoined2.fillAmount = joinedFill;
			progressJoined3.fillAmount = 0f;
		}
		else if (joinedFriendCount < maxStep3)
		{
			joinedFill = (joinedFriendCount - maxStep2) / (float)(maxStep3 - maxStep2);
			progressJoined1.fillAmount = 1f;
			progressJoined2.fillAmount = 1f;
			progressJoined3.fillAmount = joinedFill;
		}
		else
		{
			progressJoined1.fillAmount = 1f;
			progressJoined2.fillAmount = 1f;
			progressJoined3.fillAmount = 1f;
		}
	}

	public void OnPlay()
	{
		CloseAllDialogs();
	}

	/// <summary>
	/// isClosing is set before the dialogs close, so pending login or invite callbacks skip
	/// re-showing the invite panel; the shared background becomes interactable again.
	/// </summary>
	public override void Closed()
	{
		base.Closed();
		isClosing = true;
		dialogSet.dialogsBackground.interactable = true;
		CloseAllDialogs();
	}

	/// <summary>
	/// Works as a toggle: if every uninvited user is already selected, it clears all selections,
	/// otherwise it selects everyone.
	/// </summary>
	public void DoSelectAll()
	{
		SelectAll(!IsAllCheck());
		inProcessSelectAll = false;
	}

	private enum SelectAllButtonMode
	{
		SelectAll,
		SelectNone
	}

	/// <summary>
	/// Records the mode and changes the button's look to match it.
	/// </summary>
	private void SetSelectButtonStatus(SelectAllButtonMode selectAllButtonMode)
	{
		var selectAllButton = btnSelectAll.GetComponent<SelectAllInvitableFriendsButton>();
		if (selectAllButtonMode == SelectAllButtonMode.SelectAll)
		{
			currentBtnSelectAllButtonMode = SelectAllButtonMode.SelectAll;
			selectAllButton.ShowSelectAll();
		}
		else
		{
			currentBtnSelectAllButtonMode = SelectAllButtonMode.SelectNone;
			selectAllButton.ShowSelectNone();
		}
	}

	/// <summary>
	/// True when every user is either selected or already invited, which includes an empty list; a
	/// null list gives false.
	/// </summary>
	private bool IsAllCheck()
	{
		if (inviteFriendUserAll == null)
		{
			return false;
		}
		foreach (SocialPlayerRO current in inviteFriendUserAll)
		{
			if (!current.selected && !current.invited)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// When everything is selected, the button offers to select none; otherwise it offers to select
	/// all.
	/// </summary>
	private void UpdateSelectButtonStatus()
	{
		if (IsAllCheck())
		{
			SetSelectButtonStatus(SelectAllButtonMode.SelectNone);
		}
		else
		{
			SetSelectButtonStatus(SelectAllButtonMode.SelectAll);
		}
	}

	public void OnToggleFriendChange(CFacebookFriendItem fbItem)
	{
		OnSelectionChanged();
	}

	/// <summary>
	/// Expects inviteFriendUserAll to be filled. lastInviteList is cleared first, so only users
	/// sent in this request are marked later; every selected, uninvited id goes into one app
	/// request, and the count is reported to analytics.
	/// </summary>
	public void DoInviteFriend()
	{
		ConsoleLog.LogFormat("DoInviteFriend ");
		var list = new List<string>();
		lastInviteList.Clear();
		foreach (SocialPlayerRO current in inviteFriendUserAll)
		{
			if (current.selected && !current.invited)
			{
				list.Add(current.id);
				lastInviteList.Add(current);
			}
		}
		if (list.Count > 0)
		{
			ConsoleLog.LogFormat("DoInviteFriend >> start Convert");
			var inviteIds = list.ToArray();
			ConsoleLog.LogFormat("DoInviteFriend >> start FacebookHelper.Instance.AppRequest");
			var message = Util.GetWord("invite_facebook_msg_header", "Join the battle!");
			var text = Util.GetWord("invite_facebook_msg_body", "Your friend need you! Your friend rallies the force of light to fight against the terrible dark forces. Would you accept the request from a friend in need?");
			Singleton<FacebookHelper>.Instance.AppRequest(message, text, inviteIds, OnInviteCallback);
			Singleton<AnalyticsEventReporter>.Instance.FriendsInvitedbyUserLevel(list.Count);
		}
		else
		{
			ConsoleLog.LogFormat("DoInviteFriend >> inviteList.Count = 0");
		}
	}

	/// <summary>
	/// Builds JSON shaped like an app-request response, with the current Facebook id as "request";
	/// the trailing comma is trimmed. Example: ids 1 and 2 give "to": ["1","2"].
	/// </summary>
	private string GenerateTestInviteData(List<string> inviteData)
	{
		var inviteJson = string.Empty;
		var recipients = string.Empty;
		for (var i = 0; i < inviteData.Count; i++)
		{
			recipients += string.Format("\"{0}\",", inviteData[i]);
		}
		if (recipients.Length > 0)
		{
			recipients = recipients.Substring(0, recipients.Length - 1);
		}
		ConsoleLog.LogFormat("GenerateTestInviteData >> toStr >> {0}", new object[]
		{
			recipients
		});
		inviteJson = string.Format("{{\"request\": \"{0}\",\"to\": [{1}]}}", Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId, recipients);
		ConsoleLog.LogFormat("GenerateTestInviteData >> result >> {0}", new object[]
		{
			inviteJson
		});
		return inviteJson;
	}

	/// <summary>
	/// An error is only logged. Otherwise the JSON is parsed, and with no "to" array nothing else
	/// happens. With recipients, an inbox message goes to them, every user in lastInviteList is
	/// marked invited and recorded by name, and the list is rebuilt, which now leaves those users
	/// out.
	/// </summary>
	private void OnInviteCallback(FBResult result)
	{
		var response = string.Empty;
		if (result.Error != null)
		{
			response = "Error Response:\n" + result.Error;
			ConsoleLog.LogErrorFormat("OnInviteCallback >> error: {0}", new object[]
			{
				response
			});
		}
		else
		{
			response = result.Text;
			ConsoleLog.LogFormat("OnInviteCallback >> result : {0}", new object[]
			{
				response
			});
			var inviteResult = JsonMapper.ToObject<InviteResult>(response);
			var to = inviteResult.to;
			if (to == null)
			{
				return;
			}
			var list = new List<string>();
			list.AddRange(to);
			ApiHandleService<FacebookService>.Instance.SendInboxMessage(FacebookService.SendMessageType.Invite, list);
			foreach (SocialPlayerRO current in lastInviteList)
			{
				current.invited = true;
				ApiHandleService<FacebookService>.Instance.AddInviteFriend(current.name);
			}
			lastInviteList.Clear();
			InitialFacebookFriendData();
			InitialInviteFriendObjAllList();
			ShowInviteList(string.Empty);
		}
	}

	/// <summary>
	/// Unsubscribes from any invite rows still alive when the dialog is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (inviteItems == null)
		{
			return;
		}
		foreach (CFacebookFriendItem current in inviteItems)
		{
			current.OnSelectionChanged -= OnToggleFriendChange;
		}
	}

	/// <summary>
	/// Sends an AskFor action request for stamina to this single friend, with the result going to
	/// OnSendFacebookStaminaCallback.
	/// </summary>
	public void DoSendStamina(CFacebookPlayerFriendItem playerFriendGameObj)
	{
		ConsoleLog.LogFormat("facebook id = {0}, name : {1}", playerFriendGameObj.FacebookID, playerFriendGameObj.FriendName);
		Singleton<FacebookHelper>.Instance.AppRequestAction(Util.GetWord("fb_send_request_stamina", "Request a stamina"), OGActionType.AskFor, AppConfig.facebookStaminaID, new[]
		{
			playerFriendGameObj.FacebookID
		}, Util.GetWord("fb_send_description", "Please sent me a stamina"), Util.GetWord("fb_action_title", "Send request stamina"), OnSendFacebookStaminaCallback);
	}

	/// <summary>
	/// Parses the result the same way as OnInviteCallback; when recipients are returned, it reports
	/// the analytics event and sends a RequestStamina inbox message to them.
	/// </summary>
	public void OnSendFacebookStaminaCallback(FBResult result)
	{
		var response = string.Empty;
		if (result.Error != null)
		{
			response = "Error Response:\n" + result.Error;
			ConsoleLog.LogErrorFormat("OnSendFacebookStaminaCallback >> error: {0}", new object[]
			{
				response
			});
		}
		else
		{
			response = result.Text;
			ConsoleLog.LogFormat("OnSendFacebookStaminaCallback >> result : {0}", new object[]
			{
				response
			});
			var inviteResult = JsonMapper.ToObject<InviteResult>(response);
			var to = inviteResult.to;
			if (to == null)
			{
				return;
			}
			var list = new List<string>();
			list.AddRange(to);
			Singleton<AnalyticsEventReporter>.Instance.AskEnergyFriendsDialog();
			ApiHandleService<FacebookService>.Instance.SendInboxMessage(FacebookService.SendMessageType.RequestStamina, list);
		}
	}

	/// <summary>
	/// None is only the starting value of currentShowStatus; SetPanelShow has no panel layout for
	/// it.
	/// </summary>
	public enum ShowStatus
	{
		Loading,
		FacebookLogin,
		InviteList,
		None
	}

	private class SelectInvite
	{
		public string fbId;
		public string fullName;
		public bool isSelect = true;
		public bool isShow = true;
	}

	/// <summary>
	/// Field names match the JSON keys "request" and "to" that JsonMapper fills; "to" stays null
	/// when the response has no recipients.
	/// </summary>
	public struct InviteResult
	{
		public string request;
		public string[] to;
	}
}
