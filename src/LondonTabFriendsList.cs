/*
 * Friends tab of the Facebook friends dialog: friends who play the game, each with a send-stamina
 * button, or a login prompt when the player is not logged in to Facebook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LondonTabFriendsList : TabContent
{
	public event Action<CFacebookPlayerFriendItem> SendStaminaClick;
	public event Action FacebookLoginClick;

	[Header("Parts driven by the dialog")]
	public List<CFacebookPlayerFriendItem> friendsGamersListItems = new List<CFacebookPlayerFriendItem>();
	public GameObject friendPlayerListParent;
	public GameObject friendPlayerItemPrefab;
	public GameObject friendPlayerInviteItemPrefab;
	public GameObject friendPlayerLoginFacebookDummyContainer;
	public GameObject friendPlayerFooter;
	public GameObject friendPlayerMainContainer;

	private LoginFacebookDummy facebookLogin;

	void Awake()
	{
		facebookLogin = friendPlayerLoginFacebookDummyContainer.GetComponentInChildren<LoginFacebookDummy>(true);
		if (facebookLogin != null)
		{
			facebookLogin.FacebookLoginClick += RaiseFacebookLoginClick;
		}
	}

	void OnDestroy()
	{
		if (facebookLogin != null)
		{
			facebookLogin.FacebookLoginClick -= RaiseFacebookLoginClick;
		}
	}

	/// <summary>
	/// A friend's row asks here to send stamina to its player.
	/// </summary>
	public void SendStamina(CFacebookPlayerFriendItem friendItem)
	{
		if (SendStaminaClick != null)
		{
			SendStaminaClick(friendItem);
		}
	}

	void RaiseFacebookLoginClick()
	{
		if (FacebookLoginClick != null)
		{
			FacebookLoginClick();
		}
	}
}
