/*
 * Stand-in for Facebook's side of the Facebook SDK for Unity: the signed-in user, the friends who
 * play (friends) and those who could be invited (invitable_friends), read from a settings file
 * facebook.json in the data folder (Application.persistentDataPath), else from the one beside
 * this stand-in. Graph API paths are answered from it with the fields they ask for, nested
 * edges (friends.limit(n).fields(...)) and pictures (picture.width(w).height(h)) included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

internal sealed class FacebookGraph {
	const string SettingsFile = "facebook.json";
	const string SessionFile = "facebook_session.json";
	const string DefaultFields = "id,name";

	readonly JsonObject user;
	readonly List<JsonObject> friends;
	readonly List<JsonObject> invitableFriends;

	FacebookGraph(JsonObject settings) {
		user = settings["user"].AsObject();
		friends = Users(settings["friends"]);
		invitableFriends = Users(settings["invitable_friends"]);
	}

	internal string UserId {
		get { return (string)user["id"]; }
	}

	internal static FacebookGraph Load() {
		string path = Path.Combine(Application.persistentDataPath, SettingsFile);
		if (!File.Exists(path)) {
			path = Path.Combine(AppContext.BaseDirectory, "Facebook", SettingsFile);
		}
		return new FacebookGraph(JsonNode.Parse(File.ReadAllText(path)).AsObject());
	}

	internal IEnumerable<string> InvitableFriendIds() {
		return invitableFriends.Select(friend => (string)friend["id"]);
	}

	#region Session
	internal string NewAccessToken() {
		// The token is a random string of 32 hex digits and never expires, unlike Facebook access
		// tokens, which run out.
		return Guid.NewGuid().ToString("N");
	}

	/// <returns>The saved access token of this user, or null when nobody is logged in.</returns>
	internal string LoadSession() {
		string path = SessionPath();
		if (!File.Exists(path)) {
			return null;
		}
		JsonObject session = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		return (string)session["user_id"] == UserId ? (string)session["access_token"] : null;
	}

	internal void SaveSession(string accessToken) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(SessionPath(), new JsonObject { ["user_id"] = UserId, ["access_token"] = accessToken }.ToJsonString());
	}

	internal void ClearSession() {
		if (File.Exists(SessionPath())) File.Delete(SessionPath());
	}

	static string SessionPath() {
		return Path.Combine(Application.persistentDataPath, SessionFile);
	}
	#endregion

	#region Graph API
	/// <summary>Answers GET path[?fields=...&amp;...]; error is set when the path names nothing.</summary>
	internal string Get(string query, out Texture2D texture, out string error) {
		texture = null;
		error = null;
		int mark = query.IndexOf('?');
		string path = mark < 0 ? query : query.Substring(0, mark);
		Dictionary<string, string> parameters = ParseParameters(mark < 0 ? string.Empty : query.Substring(mark + 1));
		string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

		JsonObject node = segments.Length == 0 ? null : FindUser(segments[0]);
		if (node == null) {
			error = ErrorText(string.Format("Unsupported get request. Object with ID '{0}' does not exist.", segments.Length == 0 ? path : segments[0]));
			return error;
		}
		string fieldList;
		List<Field> fields = ParseFields(parameters.TryGetValue("fields", out fieldList) ? fieldList : DefaultFields);
		if (segments.Length == 1) {
			return Node(node, fields).ToJsonString();
		}
		switch (segments[1]) {
			case "picture":
				int width = Number(parameters, "width", 50);
				int height = Number(parameters, "height", width);
				// The texture is blank at the asked size, and the answer is the JSON the Graph API
				// gives with redirect=false. By default, the Graph API's picture path leads to the
				// image itself.
				texture = new Texture2D(width, height);
				return Picture(node, width, height).ToJsonString();
			case "friends":
			case "invitable_friends":
				return Edge(node, segments[1], fields, Number(parameters, "limit", int.MaxValue)).ToJsonString();
			default:
				error = ErrorText("Unknown path components: /" + string.Join("/", segments.Skip(1)));
				return error;
		}
	}

	JsonObject FindUser(string id) {
		if (id == "me") {
			return user;
		}
		return new[] { user }.Concat(friends).Concat(invitableFriends).FirstOrDefault(candidate => (string)candidate["id"] == id);
	}

	JsonObject Node(JsonObject node, List<Field> fields) {
		var answer = new JsonObject();
		foreach (Field field in fields) {
			switch (field.Name) {
				case "picture":
					answer["picture"] = Picture(node, field.Number("width", 50), field.Number("height", field.Number("width", 50)));
					break;
				case "friends":
				case "invitable_friends":
					answer[field.Name] = Edge(node, field.Name, field.Fields ?? ParseFields(DefaultFields), field.Number("limit", int.MaxValue));
					break;
				default:
					// A field that the settings entry lacks is left out without an error. The
					// Graph API instead rejects a field name it does not know.
					if (node.ContainsKey(field.Name)) {
						answer[field.Name] = node[field.Name].DeepClone();
					}
					break;
			}
		}
		if (!answer.ContainsKey("id")) {
			answer["id"] = node["id"].DeepClone();
		}
		return answer;
	}

	/// <summary>Only the signed-in user has friends here. As in the Graph API, the friends edge lists the
	/// friends who play, and its summary counts all the user's friends (those who play and the
	/// invitable ones).</summary>
	JsonObject Edge(JsonObject node, string edge, List<Field> fields, int limit) {
		List<JsonObject> members = node != user ? new List<JsonObject>() : edge == "friends" ? friends : invitableFriends;
		var data = new JsonArray();
		foreach (JsonObject member in members.Take(limit)) {
			data.Add(Node(member, fields));
		}
		var answer = new JsonObject { ["data"] = data };
		if (edge == "friends") {
			answer["summary"] = new JsonObject { ["total_count"] = node != user ? 0 : friends.Count + invitableFriends.Count };
		}
		return answer;
	}

	/// <summary>The settings give a picture as a url; without one the user has the silhouette (no url).</summary>
	static JsonObject Picture(JsonObject node, int width, int height) {
		string url = node.ContainsKey("picture") ? (string)node["picture"] : null;
		return new JsonObject {
			["data"] = new JsonObject {
				["height"] = height,
				["width"] = width,
				["is_silhouette"] = url == null,
				["url"] = url
			}
		};
	}

	static string ErrorText(string message) {
		return new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "GraphMethodException", ["code"] = 100 } }.ToJsonString();
	}
	#endregion

	#region Parsing
	sealed class Field {
		public string Name;
		public Dictionary<string, string> Modifiers = new Dictionary<string, string>();
		public List<Field> Fields;

		public int Number(string modifier, int fallback) {
			string value;
			int number;
			return Modifiers.TryGetValue(modifier, out value) && int.TryParse(value, out number) ? number : fallback;
		}
	}

	/// <summary>"id,name,friends.limit(10).fields(id,picture.width(128))" into fields with their modifiers.</summary>
	static List<Field> ParseFields(string text) {
		var fields = new List<Field>();
		foreach (string part in SplitTopLevel(text, ',')) {
			List<string> pieces = SplitTopLevel(part, '.');
			if (pieces.Count == 0) {
				continue;
			}
			var field = new Field { Name = pieces[0].Trim() };
			foreach (string modifier in pieces.Skip(1)) {
				int open = modifier.IndexOf('(');
				string name = open < 0 ? modifier : modifier.Substring(0, open);
				string argument = open < 0 ? string.Empty : modifier.Substring(open + 1, modifier.LastIndexOf(')') - open - 1);
				if (name == "fields") {
					field.Fields = ParseFields(argument);
				}
				else {
					field.Modifiers[name] = argument;
				}
			}
			fields.Add(field);
		}
		return fields;
	}

	static List<string> SplitTopLevel(string text, char separator) {
		var parts = new List<string>();
		int depth = 0, start = 0;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == '(') depth++;
			else if (text[i] == ')') depth--;
			else if (text[i] == separator && depth == 0) {
				parts.Add(text.Substring(start, i - start));
				start = i + 1;
			}
		}
		parts.Add(text.Substring(start));
		return parts.Where(part => part.Trim().Length > 0).ToList();
	}

	static Dictionary<string, string> ParseParameters(string text) {
		var parameters = new Dictionary<string, string>();
		foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
			int equals = pair.IndexOf('=');
			string name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
			parameters[name] = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1));
		}
		return parameters;
	}

	static int Number(Dictionary<string, string> parameters, string name, int fallback) {
		string value;
		int number;
		return parameters.TryGetValue(name, out value) && int.TryParse(value, out number) ? number : fallback;
	}

	static List<JsonObject> Users(JsonNode list) {
		return list == null ? new List<JsonObject>() : list.AsArray().Select(entry => entry.AsObject()).ToList();
	}
	#endregion
}
