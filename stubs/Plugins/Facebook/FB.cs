/*
 * Stand-in for the Facebook SDK for Unity (6.x): sign-in, Graph API and game requests. There is
 * no Facebook here: log-in signs in the local user of the settings file (FacebookGraph), who has
 * that file's friends, and FB.API and FB.AppRequest answer from the same data. The session is
 * kept in the data folder, so a later start is still logged in until Logout, as on a device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Facebook;

public static class FB {
	static FacebookGraph graph;
	static int requestCount;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = string.Empty;
	public static string AccessToken { get; private set; } = string.Empty;

	/// <summary>A new start of the app: not initialized, nobody signed in (the saved session stays).</summary>
	internal static void Reset() {
		graph = null;
		IsInitialized = IsLoggedIn = false;
		UserId = AccessToken = string.Empty;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) {
		graph = FacebookGraph.Load();
		string savedToken = graph.LoadSession();
		if (savedToken != null) {
			SignIn(savedToken);
		}
		IsInitialized = true;
		if (onInitComplete != null) {
			onInitComplete();
		}
	}

	/// <summary>Signs in the settings file's user (no dialog to accept or cancel).</summary>
	public static void Login(string scope = "", FacebookDelegate callback = null) {
		if (!IsInitialized) {
			Answer(callback, null, "FB.Login called before FB.Init");
			return;
		}
		SignIn(graph.NewAccessToken());
		graph.SaveSession(AccessToken);
		Answer(callback, new JsonObject {
			["is_logged_in"] = true,
			["user_id"] = UserId,
			["access_token"] = AccessToken
		}.ToJsonString(), null);
	}

	public static void Logout() {
		IsLoggedIn = false;
		UserId = string.Empty;
		AccessToken = string.Empty;
		if (graph != null) {
			graph.ClearSession();
		}
	}

	/// <summary>Answers a Graph API path ("/me?fields=...", "/me/friends", "/{id}/picture"...) from the settings file.</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) {
		if (!IsLoggedIn) {
			Answer(callback, null, "An active access token must be used to query information about the current user.");
			return;
		}
		string error;
		UnityEngine.Texture2D texture;
		string text = graph.Get(query, out texture, out error);
		Answer(callback, text, error, texture);
	}

	/// <summary>A request to the given friends; answers {"request": id, "to": [ids]}.</summary>
	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null) {
		SendRequest(to, callback);
	}

	/// <summary>Without to, the request goes to every invitable friend not excluded, up to maxRecipients.</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) {
		if (to == null && IsLoggedIn) {
			IEnumerable<string> chosen = graph.InvitableFriendIds().Except(excludeIds ?? new string[0]);
			to = (maxRecipients.HasValue ? chosen.Take(maxRecipients.Value) : chosen).ToArray();
		}
		SendRequest(to, callback);
	}

	static void SendRequest(string[] to, FacebookDelegate callback) {
		if (!IsLoggedIn) {
			Answer(callback, null, "Not logged in");
			return;
		}
		requestCount++;
		var recipients = new JsonArray();
		foreach (string id in to ?? new string[0]) {
			recipients.Add(id);
		}
		Answer(callback, new JsonObject {
			["request"] = UserId + requestCount.ToString("D6"),
			["to"] = recipients
		}.ToJsonString(), null);
	}

	static void SignIn(string accessToken) {
		IsLoggedIn = true;
		UserId = graph.UserId;
		AccessToken = accessToken;
	}

	static void Answer(FacebookDelegate callback, string text, string error, UnityEngine.Texture2D texture = null) {
		if (callback != null) {
			callback(new FBResult(text, error, texture));
		}
	}
}
