using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Facebook;

/// <summary>
/// Wraps the Facebook SDK: initialisation, log-in, the player's own user and the friends who play,
/// and app requests.
/// </summary>
public class FacebookHelper : Singleton<FacebookHelper>
{
	public class FacebookUser
	{
		public string fbId;
		public string pictureUrl;
		public Texture ProfileTexture;

		/// <summary>
		/// Answers with the loaded texture unless forceReload; otherwise downloads the picture from the
		/// user data's URL, or asks Facebook for it. A failed download answers the texture held.
		/// </summary>
		public void GetPictureTexture(bool forceReload, Action<string, Texture> callback)
		{
			if (ProfileTexture != null && !forceReload)
			{
				callback(fbId, ProfileTexture);
				return;
			}
			if (!string.IsNullOrEmpty(pictureUrl))
			{
				FacebookHelper.Instance.StartCoroutine(DownloadPicture(callback));
				return;
			}
			FB.API(string.Format("/{0}/picture?width={1}&height={1}", fbId, pictureSize), HttpMethod.GET, result =>
			{
				if (result.Error == null && result.Texture != null)
				{
					ProfileTexture = result.Texture;
				}
				else
				{
					ConsoleLog.LogWarning("FacebookUser >> GetPictureTexture >> " + result.Error);
				}
				callback(fbId, ProfileTexture);
			});
		}

		private IEnumerator DownloadPicture(Action<string, Texture> callback)
		{
			WWW www = new WWW(pictureUrl);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				ProfileTexture = www.texture;
			}
			else
			{
				ConsoleLog.LogWarning("FacebookUser >> picture download failed: " + www.error);
			}
			callback(fbId, ProfileTexture);
		}
	}

	private const int pictureSize = 128;
	private const string loginScope = "public_profile,user_friends";

	/// <summary>
	/// True when the SDK came up with a session already logged in (no log-in dialog was shown).
	/// </summary>
	public bool isAutoLogin;

	/// <summary>
	/// All the user's friends (those who play and those who can be invited), as of the last user
	/// data.
	/// </summary>
	public int totalFriend;

	private FacebookUser user = new FacebookUser();
	private List<FacebookUser> playerFriends = new List<FacebookUser>();
	private int invitableFriendCount;
	private bool isUserLoaded;

	#region Session

	public bool IsInitialized()
	{
		return FB.IsInitialized;
	}

	public bool IsLoggedIn()
	{
		return FB.IsInitialized && FB.IsLoggedIn;
	}

	public void Initial(Action<bool> callback)
	{
		if (FB.IsInitialized)
		{
			callback(true);
			return;
		}
		FB.Init(() =>
		{
			isAutoLogin = FB.IsLoggedIn;
			ConsoleLog.LogFormat("FacebookHelper >> Initial >> initialized = {0}, logged in = {1}", FB.IsInitialized, FB.IsLoggedIn);
			callback(FB.IsInitialized);
		});
	}

	public void LogIn(Action<bool> callback)
	{
		if (IsLoggedIn())
		{
			callback(true);
			return;
		}
		FB.Login(loginScope, result =>
		{
			if (result.Error != null)
			{
				ConsoleLog.LogError("FacebookHelper >> LogIn >> " + result.Error);
			}
			callback(result.Error == null && FB.IsLoggedIn);
		});
	}

	public void LogOut()
	{
		if (FB.IsLoggedIn)
		{
			FB.Logout();
		}
		isAutoLogin = false;
		isUserLoaded = false;
		user = new FacebookUser();
		playerFriends = new List<FacebookUser>();
		invitableFriendCount = 0;
		totalFriend = 0;
	}

	/// <summary>
	/// Initialises when needed, logs in when needed, then loads the user and the friends who play.
	/// </summary>
	public void InitialAndGetUserDataProcess(Action<bool> callback)
	{
		Initial(initialized =>
		{
			if (!initialized)
			{
				callback(false);
				return;
			}
			LogIn(loggedIn =>
			{
				if (!loggedIn)
				{
					callback(false);
					return;
				}
				GetUserData(5000, true, false, false, false, false, callback);
			});
		});
	}

	#endregion

	#region User data

	public FacebookUser GetFacebookUserData()
	{
		return user;
	}

	public List<FacebookUser> GetFacebookPlayerFriendData()
	{
		return playerFriends;
	}

	public void GetUserData(int friendLimit, bool friends, bool invitableFriends, bool picture, bool firstName, bool gender, Action<bool> callback)
	{
		GetUserData(true, friendLimit, friends, invitableFriends, picture, firstName, gender, callback);
	}

	/// <summary>
	/// Reads /me with the fields asked for. Without reload, a user already loaded is answered at
	/// once. friendLimit caps each friend list.
	/// </summary>
	public void GetUserData(bool reload, int friendLimit, bool friends, bool invitableFriends, bool picture, bool firstName, bool gender, Action<bool> callback)
	{
		if (!reload && isUserLoaded)
		{
			callback(true);
			return;
		}
		if (!IsLoggedIn())
		{
			callback(false);
			return;
		}

		string personFields = "id,name";
		if (picture)
			personFields += string.Format(",picture.width({0}).height({0})", pictureSize);
		if (firstName)
			personFields += ",first_name,last_name";
		if (gender)
			personFields += ",gender";

		string query = "/me?fields=" + personFields;
		if (friends)
			query += string.Format(",friends.limit({0}).fields({1})", friendLimit, personFields);
		if (invitableFriends)
			query += string.Format(",invitable_friends.limit({0}).fields({1})", friendLimit, personFields);

		ConsoleLog.Log("FacebookHelper >> GetUserData >> " + query);
		FB.API(query, HttpMethod.GET, result =>
		{
			if (result.Error != null)
			{
				ConsoleLog.LogError("FacebookHelper >> GetUserData >> " + result.Error);
				callback(false);
				return;
			}
			try
			{
				JsonData data = JsonMapper.ToObject(result.Text);
				FacebookUser loadedUser = ParseUser(data);
				if (loadedUser.fbId == user.fbId)
				{
					loadedUser.ProfileTexture = user.ProfileTexture;
				}
				user = loadedUser;

				if (friends)
				{
					playerFriends = ParseUsers(data, "friends");
				}
				if (invitableFriends)
				{
					invitableFriendCount = ParseUsers(data, "invitable_friends").Count;
				}
				// The friends edge lists only the friends who play; its summary counts all of them.
				totalFriend = friends && data.Keys.Contains("friends") && data["friends"].Keys.Contains("summary") ? (int)data["friends"]["summary"]["total_count"] : playerFriends.Count + invitableFriendCount;
				isUserLoaded = true;
			}
			catch (Exception e)
			{
				ConsoleLog.LogError("FacebookHelper >> GetUserData >> " + e.ToString());
				callback(false);
				return;
			}
			callback(true);
		});
	}

	private List<FacebookUser> ParseUsers(JsonData data, string edge)
	{
		List<FacebookUser> users = new List<FacebookUser>();
		if (data.Keys.Contains(edge) && data[edge].Keys.Contains("data"))
		{
			JsonData list = data[edge]["data"];
			for (int i = 0; i < list.Count; i++)
			{
				users.Add(ParseUser(list[i]));
			}
		}
		return users;
	}

	private FacebookUser ParseUser(JsonData data)
	{
		FacebookUser parsed = new FacebookUser();
		parsed.fbId = data["id"].ToString();
		if (data.Keys.Contains("picture") && data["picture"].Keys.Contains("data") && data["picture"]["data"].Keys.Contains("url") && data["picture"]["data"]["url"] != null)
		{
			parsed.pictureUrl = data["picture"]["data"]["url"].ToString();
		}
		return parsed;
	}

	#endregion

	#region Requests

	public void AppRequest(string title, string message, string[] to, FacebookDelegate callback)
	{
		FB.AppRequest(message, to, null, null, null, string.Empty, title, callback);
	}

	public void AppRequestAction(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
	{
		FB.AppRequest(message, actionType, objectId, to, data, title, callback);
	}

	#endregion
}
