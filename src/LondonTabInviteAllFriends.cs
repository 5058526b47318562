/*
 * Invite tab of the Facebook friends dialog: it holds the parts the dialog drives (login panel,
 * invitable friends list, selection counters, invite progress) and reports the player's actions on
 * them as events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LondonTabInviteAllFriends : TabContent
{
	/// <summary>
	/// Each event is raised by the matching Raise method or by ToggleFriend, and only when it has a
	/// subscriber.
	/// </summary>
	public event Action FacebookLoginClick;
	public event Action SelectAllClick;
	public event Action FBLogoutClick;
	public event Action<string> SearchFriendValueChange;
	public event Action<CFacebookFriendItem> FriendToggleClick;
	public event Action InviteClick;

	[Header("Parts driven by the dialog")]
	public GameObject pnlFacebookLogin;
	public GameObject inviteFriends;
	public GameObject loading;
	public GameObject friendListParent;
	public GameObject btnSelectAll;
	public Text txtSelectedCount;
	public Text txtFooter;
	public Text txtTotalPrizeInvite;
	public Text txtJoined;
	public Text txtInvited;
	public Image progressInvited1;
	public Image progressInvited2;
	public Image progressInvited3;
	public Image progressJoined1;
	public Image progressJoined2;
	public Image progressJoined3;
	public LoopScrollRect friendsInviteScroll;

	[Header("Controls")]
	public LoginFacebookDummy facebookLogin;
	public Button logoutButton;
	public Button inviteButton;
	public InputField searchInput;

	/// <summary>
	/// None of these controls is null-checked, so facebookLogin, logoutButton, inviteButton,
	/// searchInput and a Button on btnSelectAll must all be assigned, or Awake throws.
	/// </summary>
	void Awake()
	{
		facebookLogin.FacebookLoginClick += RaiseFacebookLoginClick;
		btnSelectAll.GetComponent<Button>().onClick.AddListener(RaiseSelectAllClick);
		logoutButton.onClick.AddListener(RaiseLogoutClick);
		inviteButton.onClick.AddListener(RaiseInviteClick);
		searchInput.onValueChanged.AddListener(RaiseSearchValueChange);
	}

	/// <summary>
	/// Only the login component's event is detached here; the listeners added in Awake stay on the
	/// buttons and the input field.
	/// </summary>
	void OnDestroy()
	{
		facebookLogin.FacebookLoginClick -= RaiseFacebookLoginClick;
	}

	/// <summary>
	/// A friend's row reports its toggle here.
	/// </summary>
	public void ToggleFriend(CFacebookFriendItem friendItem)
	{
		// With no subscriber the toggle is dropped without any error.
		if (FriendToggleClick != null)
		{
			FriendToggleClick(friendItem);
		}
	}

	void RaiseFacebookLoginClick()
	{
		if (FacebookLoginClick != null)
		{
			FacebookLoginClick();
		}
	}

	void RaiseSelectAllClick()
	{
		if (SelectAllClick != null)
		{
			SelectAllClick();
		}
	}

	void RaiseLogoutClick()
	{
		if (FBLogoutClick != null)
		{
			FBLogoutClick();
		}
	}

	void RaiseInviteClick()
	{
		if (InviteClick != null)
		{
			InviteClick();
		}
	}

	/// <summary>
	/// The input field calls this on every edit, passing its whole current text rather than just
	/// the change.
	/// </summary>
	void RaiseSearchValueChange(string value)
	{
		if (SearchFriendValueChange != null)
		{
			SearchFriendValueChange(value);
		}
	}
}
