/*
 * Boots a player to the world map against GameServerStub and drives the leaderboard, clan, clan
 * chat and Facebook friend screens by tapping objects found by path, then checks the server's
 * State and the client's services. Other players act through two channels: ChatClient, a
 * line-based TCP client on the server's chat port, and Api, which posts form requests with another
 * player's token to the HTTP port. The constructor makes a new server and resets what the client
 * keeps for the app's life, so each test starts like a fresh app; Dispose resets the engine and
 * disposes the server. Anna Friend and Ben Friend are looked up by name and are expected on every
 * new server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using GameServerStub;
using UnityEngine;
using Xunit;
using static TouchScreen;

[Collection("Engine")]
public class SocialTests : IDisposable
{
	/// <summary>
	/// The game data folder handed to Boot.Start on every boot.
	/// </summary>
	static readonly string DataPath = TestData.Folder;

	/// <summary>
	/// One per test, since xUnit builds a new instance of the class for each test.
	/// </summary>
	readonly GameServer server;

	public SocialTests()
	{
		server = TestData.NewStart();
		// Runs after the new server exists and before any boot, so the boot starts from the reset
		// client state.
		ForgetTheLastGame();
	}

	// What else the game keeps for the life of the app (the friends list, the chat rooms and their
	// executor) is started afresh for each boot, as a new start of the app would.
	static void ForgetTheLastGame()
	{
		// Instance, static, public and nonpublic, so that private fields are reached as well.
		System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
		// The friends list (with the dates fame was last sent) is kept for the app's life in a
		// read-only static: its fields are set to those of a new one.
		object fresh = Activator.CreateInstance(typeof(SocialFriendsService), true);
		// Only instance fields are copied. The values are assigned, not cloned, so reference
		// fields now point at what the throwaway instance made.
		foreach (System.Reflection.FieldInfo f in typeof(SocialFriendsService).GetFields(all).Where(f => !f.IsStatic))
			f.SetValue(SocialFriendsService.Instance, f.GetValue(fresh));
		ChatManager chat = ChatManager.Instance;
		// Delegate fields are nulled, which drops handlers left by earlier boots, and dictionaries
		// are emptied in place; any other field keeps its value.
		foreach (System.Reflection.FieldInfo f in typeof(ChatManager).GetFields(all).Where(f => !f.IsStatic))
		{
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(chat, null);
			else if (f.FieldType.Name.StartsWith("Dictionary")) ((System.Collections.IDictionary)f.GetValue(chat)).Clear();
		}
		// DontDestroyOnLoad keeps the new executor alive across the scene loads of the boot.
		GameObject holder = new GameObject("ChatManagerTaskExecutor");
		GameObject.DontDestroyOnLoad(holder);
		typeof(ChatManager).GetField("taskExecutor", all).SetValue(chat, holder.AddComponent<TaskExecutor>());
		// Cleared so that values read later, such as the defaultChatRoom awaited in the clan
		// tests, come from the new boot.
		chat.messageFormat = chat.defaultChatRoom = null;
		// Drops any socket left open by an earlier test.
		Singleton<NetworkManager>.Instance.DisconnectFromSocket();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		server.Dispose();
	}

	/// <summary>
	/// setUp edits the server record before the client loads it. Facebook is logged out before
	/// Boot.Start, and the saved Facebook id is cleared between Boot.Start and the first engine
	/// run. Returns the player's uuid.
	/// </summary>
	int BootToWorldMap(Action<GameServerStub.Player> setUp = null)
	{
		int uuid = Boot.PlayerWithTutorialDone(server);
		if (setUp != null) setUp(server.State.Players[uuid]);
		FB.Logout();
		Boot.Start(DataPath, server, uuid);
		ClientSetting.Instance.InitialFacebookID = string.Empty;
		RunUntilScene("WorldMap");
		EngineHost.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		return uuid;
	}

	static void Type(string pathEnd, string text)
	{
		// Fails when the path has no input field, then gives one engine second for the text to
		// take effect.
		Assert.True(EngineHost.Type(Find(pathEnd), text), "no input field at " + pathEnd);
		EngineHost.Run(1f);
	}

	// A second player on the chat socket, as CHAT.md describes it.
	sealed class ChatClient : IDisposable
	{
		readonly System.Net.Sockets.TcpClient tcp;
		readonly StreamWriter writer;
		/// <summary>
		/// Every line received, parsed as JSON, in the order it arrived. The reader thread fills it
		/// while tests read it on their own thread.
		/// </summary>
		public readonly System.Collections.Concurrent.ConcurrentQueue<System.Text.Json.Nodes.JsonNode> Received = new System.Collections.Concurrent.ConcurrentQueue<System.Text.Json.Nodes.JsonNode>();

		public ChatClient(int port)
		{
			tcp = new System.Net.Sockets.TcpClient("127.0.0.1", port);
			// AutoFlush sends each command at once, and NewLine "\n" ends each JSON command with a
			// single line feed.
			writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
			StreamReader reader = new StreamReader(tcp.GetStream());
			// A background thread, so it cannot keep the test process alive. It stops quietly when
			// the stream ends or the socket closes under it.
			new System.Threading.Thread(() => {
				try { string line; while ((line = reader.ReadLine()) != null) Received.Enqueue(System.Text.Json.Nodes.JsonNode.Parse(line)); }
				catch (IOException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Serializes the object (often anonymous) to one JSON line.
		/// </summary>
		public void Send(object command) { writer.WriteLine(System.Text.Json.JsonSerializer.Serialize(command)); }

		/// <summary>
		/// Looks through everything received so far. Callers wrap it in RunUntil, since messages
		/// arrive asynchronously.
		/// </summary>
		public bool Got(Func<System.Text.Json.Nodes.JsonNode, bool> match) { return Received.Any(match); }

		/// <summary>
		/// Closing the client also ends the reader thread's ReadLine.
		/// </summary>
		public void Dispose() { tcp.Close(); }
	}

	// Another player's request to the stand-in API, as the game sends it (form fields, the session token).
	System.Text.Json.Nodes.JsonNode Api(GameServerStub.Player player, string endpoint, params string[] fields)
	{
		// Sends one POST to /api/ followed by the endpoint, with the player's access_token in a
		// "token" header. It blocks on the answer and parses it as JSON.
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1:" + server.HttpPort + "/api/" + endpoint);
			request.Headers.Add("token", player.access_token);
			// fields alternate name and value. For example, six strings become three pairs: (0,1),
			// (2,3), (4,5). An odd last string is dropped, and a repeated name throws.
			request.Content = new System.Net.Http.FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2).ToDictionary(i => fields[2 * i], i => fields[2 * i + 1]));
			string answer = http.Send(request).Content.ReadAsStringAsync().Result;
			return System.Text.Json.Nodes.JsonNode.Parse(answer);
		}
	}

	/// <summary>
	/// Found by username on the server; First throws if the player is missing.
	/// </summary>
	GameServerStub.Player Anna { get { return server.State.Players.Values.First(p => p.username == "Anna Friend"); } }
	GameServerStub.Player Ben { get { return server.State.Players.Values.First(p => p.username == "Ben Friend"); } }

	// A clan on the server: type 0 closed, 1 invite only, 2 open; members with their roles.
	Clan AddClan(string name, int type, params KeyValuePair<GameServerStub.Player, int>[] members)
	{
		// Gets an id from NextId("clan") and is stored in State.Clans under it. From the asserts
		// in this file: role 1 is what creating a clan gives, 4 is what joining gives, and 3 is
		// what promoting a member gives.
		Clan clan = new Clan { id = server.State.NextId("clan"), name = name, description = "", logo = "3", type = type, trophies_requirement = "0", location = "" };
		server.State.Clans[clan.id] = clan;
		foreach (KeyValuePair<GameServerStub.Player, int> m in members)
		{
			// Both sides of the membership are set: the clan's uuid-to-role map and the player's
			// clan_id.
			clan.members[m.Key.uuid] = m.Value;
			m.Key.clan_id = clan.id;
		}
		return clan;
	}

	static KeyValuePair<GameServerStub.Player, int> Member(GameServerStub.Player p, int role) { return new KeyValuePair<GameServerStub.Player, int>(p, role); }

	// The path of the clan member row that shows the given name.
	static string MemberRow(string name)
	{
		// Walks the indexed rows from 0 until a path finds nothing, returning the first row whose
		// name matches, and throws when no row matches.
		for (int i = 0; Find("membersList/ClanMemberUIEntry(Clone)[" + i + "]") != null; i++)
			if (TextAt("membersList/ClanMemberUIEntry(Clone)[" + i + "]/userNameText") == name) return "membersList/ClanMemberUIEntry(Clone)[" + i + "]";
		throw new Xunit.Sdk.XunitException("no member row of " + name);
	}

	static string TextAt(string pathEnd)
	{
		GameObject found = Find(pathEnd);
		// When the path finds nothing, the failure message includes the whole screen's text, to
		// show what was there instead.
		Assert.True(found != null, "no text at " + pathEnd + "\n" + Program.ScreenText());
		return found.GetComponent<UnityEngine.UI.Text>().text;
	}

	#region Leaderboards
	[Fact]
	public void LeaderboardRanksPlayersByTrophiesAndClansByTheirMembersTrophies()
	{
		// My 500 trophies are expected to rank above Anna's; AddClan here only prepares the clan
		// tab.
		BootToWorldMap(p => {
			p.trophies = 500;
			AddClan("Knights", 2, Member(Anna, 1), Member(Ben, 4));
		});
		Tap("LeaderboardButton");
		// The player's own row is labelled "Me".
		Assert.Equal("Me", TextAt("TopPlayerItem(Clone)[0]/playerName"));
		Assert.Equal("500", TextAt("TopPlayerItem(Clone)[0]/playerScore"));
		Assert.Equal("Anna Friend", TextAt("TopPlayerItem(Clone)[1]/playerName"));

		// A path without an index picks the first matching TabButton, the clans tab here.
		Tap("tabButtonsContainer/TabButton(Clone)");
		Assert.Equal("Knights", TextAt("TopClanItem(Clone)/clanName"));
		Assert.Equal("Members 2/" + GameConfig.Instance.MaxNumberClanMembers, TextAt("TopClanItem(Clone)/clanMember"));
		// A clan's score is the sum of its members' trophies, here Anna's plus Ben's.
		Assert.Equal((Anna.trophies + Ben.trophies).ToString(), TextAt("TopClanItem(Clone)/clanScore"));
	}
	#endregion

	#region Clans
	[Fact]
	public void CreatingAClanPaysItsPriceAndMakesThePlayerItsLeader()
	{
		// 2500 coins against the 500 left afterwards puts the price of a clan at 2000.
		int me = BootToWorldMap(p => { p.exp = 800; p.soft1 = 2500; });
		Tap("ClanButton");
		Tap("tabButtonsContainer/TabButton(Clone)[1]");
		Type("clanNameInput", "Wolves");
		Tap("createClanButton");
		// The confirmation's yes is what sends the creation.
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");

		Clan clan = server.State.Clans.Values.Single(c => c.name == "Wolves");
		Assert.Equal(1, clan.members[me]);
		Assert.Equal(500, server.State.Players[me].soft1);
		Assert.Equal(500, Singleton<BalanceService>.Instance.GetSoftCurrency1());
		Assert.Equal(clan.id, BaseUserService.ClanID);
		// The creator is the leader (role 1), the balance reads 500 on both sides, the client's
		// ClanID is set, and the clan dialog is closed.
		Assert.Null(Find("DarkClanTabDialog"));
	}

	[Fact]
	public void CreatingAClanWithoutItsPriceAsksNothing()
	{
		// 1999 coins is one short of the 2000 price.
		int me = BootToWorldMap(p => { p.exp = 800; p.soft1 = 1999; });
		Tap("ClanButton");
		Tap("tabButtonsContainer/TabButton(Clone)[1]");
		Type("clanNameInput", "Wolves");
		Tap("createClanButton");

		// No confirmation opens, no clan is made, and the coins are unchanged.
		Assert.Null(Find("DarkCreateClanConfirmDialog"));
		Assert.Empty(server.State.Clans);
		Assert.Equal(1999, server.State.Players[me].soft1);
	}

	[Fact]
	public void AfterAClanIsPaidTheCreateTabRefusesANextOneTheCoinsCannotPay()
	{
		int me = BootToWorldMap(p => { p.exp = 800; p.soft1 = 2500; });
		Tap("ClanButton");
		Tap("tabButtonsContainer/TabButton(Clone)[1]");
		Type("clanNameInput", "Wolves");
		Tap("createClanButton");
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");
		Tap("ClanButton");
		// Leaving the new clan frees the player to try creating a second one.
		Tap("DarkTabClanInfo(Clone)/leaveButton");
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");

		Tap("ClanButton");
		Tap("tabButtonsContainer/TabButton(Clone)[1]");
		Type("clanNameInput", "Bears");
		Tap("createClanButton");
		// The 500 left cannot pay another 2000, so no confirmation appears and the coins stay at
		// 500.
		Assert.Null(Find("DarkCreateClanConfirmDialog"));
		Assert.Equal(500, server.State.Players[me].soft1);
	}

	[Fact]
	public void JoiningAnOpenClanFromTheListMakesThePlayerAMember()
	{
		Clan clan = null;
		int me = BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 2, Member(Anna, 1));
		});
		using (ChatClient anna = new ChatClient(server.ChatPort))
		{
			// Anna joins the clan's chat room first, so she receives what the client posts there
			// on joining.
			anna.Send(new { action = "join", room = clan.id, main = true });
			Tap("ClanButton");
			Assert.Equal("Knights", TextAt("clanListParent/ClanInfoUIEntry(Clone)/clanNameText"));
			Tap("clanListParent/ClanInfoUIEntry(Clone)");
			Assert.Equal("Knights", TextAt("DarkTabClanInfo/clanName"));
			Tap("DarkTabClanInfo/joinButton");

			// Joining an open clan makes the player a member at once (role 4) and sets the
			// client's ClanID.
			Assert.Equal(4, clan.members[me]);
			Assert.Equal(clan.id, BaseUserService.ClanID);
			// RunUntil waits for the chat push; the assert then checks that the sender is this
			// player.
			RunUntil(() => anna.Got(m => (string)m["message"]["type"] == "JOIN_IMMEDIATE"));
			Assert.True(anna.Got(m => (string)m["message"]["type"] == "JOIN_IMMEDIATE" && (int)m["message"]["sender"] == me));
		}
	}

	[Fact]
	public void AJoinRequestToAnInviteOnlyClanLetsThePlayerInWhenTheLeaderAccepts()
	{
		Clan clan = null;
		int me = BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 1, Member(Anna, 1));
		});
		Tap("ClanButton");
		Tap("clanListParent/ClanInfoUIEntry(Clone)");
		Tap("DarkTabClanInfo/joinButton");
		// An invite-only clan stores a request, whose value is used below as its timestamp, and
		// the player is neither a member nor holds a ClanID.
		long asked = Assert.Single(clan.requests).Value;
		Assert.False(clan.members.ContainsKey(me));
		Assert.Null(BaseUserService.ClanID);
		// Anna accepts only after the client is connected to its default chat room. The change is
		// then awaited on the client's ClanID.
		RunUntil(() => ChatManager.Instance.IsConnectedTo(ChatManager.Instance.defaultChatRoom) && ChatManager.Instance.IsConnected);

		Api(Anna, "APIAcceptJoinClanRequest", "clan_id", clan.id, "uuid", me.ToString(), "timestamp", asked.ToString());
		RunUntil(() => BaseUserService.ClanID == clan.id);

		Assert.Equal(clan.id, BaseUserService.ClanID);
		Assert.Equal(4, clan.members[me]);
		// Besides ClanID, the client's ClanService holds the accepted clan as MyClan.
		Assert.Equal(clan.id, ApiHandleService<ClanService>.Instance.MyClan.id);
	}

	[Fact]
	public void ThePlayerIsToldWhenTheClanAcceptsTheRequestAndWhenItKicksThePlayerOut()
	{
		Clan clan = null;
		int me = BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 1, Member(Anna, 1));
		});
		// The notification text is looked up with inactive objects included, so it can be found
		// before anything is shown.
		UnityEngine.UI.Text notice = Singleton<InGameNotificationManager>.Instance.GetComponentInChildren<UnityEngine.UI.Text>(true);
		Tap("ClanButton");
		Tap("clanListParent/ClanInfoUIEntry(Clone)");
		Tap("DarkTabClanInfo/joinButton");
		RunUntil(() => ChatManager.Instance.IsConnectedTo(ChatManager.Instance.defaultChatRoom) && ChatManager.Instance.IsConnected);
		Api(Anna, "APIAcceptJoinClanRequest", "clan_id", clan.id, "uuid", me.ToString(), "timestamp", clan.requests.Single().Value.ToString());
		RunUntil(() => notice.text == "Join request was accepted by clan Knights");

		Assert.Equal("Join request was accepted by clan Knights", notice.text);
		Assert.Null(Find("DarkClanTabDialog"));
		RunUntil(() => ChatManager.Instance.IsConnectedTo(clan.id) && ChatManager.Instance.IsConnected);
		// Anna kicks the player out through APILeaveClan. Its message is built from the client's
		// messageFormat placeholders, with type KICK_OUT, the kicked uuid quoted as the params,
		// and save 1.
		Api(Anna, "APILeaveClan", "clan_id", clan.id, "uuid", me.ToString(), "message", ChatManager.Instance.messageFormat.Replace("%MESSAGE%", "").Replace("%NAME%", "Me")
			.Replace("%ID%", me.ToString()).Replace("%PARAMS%", "\"" + me + "\"").Replace("%TYPE%", "KICK_OUT").Replace("%SAVE%", "1"));
		RunUntil(() => notice.text == "You were kicked out from your clan");

		Assert.Equal("You were kicked out from your clan", notice.text);
		// After the kick notice, the client's ClanID is cleared.
		Assert.Null(BaseUserService.ClanID);
	}

	[Fact]
	public void TheLeaderPromotesAndKicksOutAMemberThroughTheMemberMenu()
	{
		Clan clan = null;
		BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 2, Member(p, 1), Member(Anna, 4), Member(Ben, 4));
		});
		Tap("ClanButton");
		Tap(MemberRow("Anna Friend"));
		// The second button of the member menu is Promote; confirming it moves Anna from role 4 to
		// 3.
		Assert.Equal("Promote", TextAt("ClanMemberContextMenu(Clone)/buttonPrefab(Clone)[1]/text"));
		Tap("ClanMemberContextMenu(Clone)/buttonPrefab(Clone)[1]");
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");
		Assert.Equal(3, clan.members[Anna.uuid]);

		Tap(MemberRow("Ben Friend"));
		// The red button kicks out. The server drops Ben from the clan and clears his clan_id.
		Tap("ClanMemberContextMenu(Clone)/redButton(Clone)");
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");
		Assert.False(clan.members.ContainsKey(Ben.uuid));
		Assert.Null(Ben.clan_id);
	}

	[Fact]
	public void TheClanNamesItsTypeAndItsMembersRolesInTheCmsWords()
	{
		BootToWorldMap(p => {
			p.exp = 800;
			AddClan("Knights", 1, Member(p, 1), Member(Anna, 4));
		});
		Tap("ClanButton");
		// Clan type 1 shows as "Invite Only" and role 4 as "Member".
		Assert.Equal("Invite Only", TextAt("DarkTabClanInfo(Clone)/clanType"));
		Assert.Equal("Member", TextAt(MemberRow("Anna Friend") + "/roleText"));

		Tap(MemberRow("Anna Friend"));
		Tap("ClanMemberContextMenu(Clone)/buttonPrefab(Clone)[1]");
		// The promote prompt names the role that role 3 shows as, Elder.
		Assert.Equal("Promote Anna Friend to Elder?", TextAt("LondonDarkRibbonDialog/content"));
	}

	[Fact]
	public void LeavingTheClanTakesThePlayerOutOfItAndItsChat()
	{
		Clan clan = null;
		int me = BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 2, Member(Anna, 1), Member(p, 4));
		});
		// Waits for the clan room connection, so the last assert shows that leaving really
		// disconnects it.
		RunUntil(() => ChatManager.Instance.IsConnectedTo(clan.id));
		Tap("ClanButton");
		Tap("DarkTabClanInfo(Clone)/leaveButton");
		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");

		Assert.False(clan.members.ContainsKey(me));
		Assert.Null(BaseUserService.ClanID);
		Assert.False(ChatManager.Instance.IsConnectedTo(clan.id));
	}
	#endregion

	#region Clan chat
	[Fact]
	public void ClanChatCarriesMessagesBetweenMembers()
	{
		Clan clan = null;
		int me = BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 2, Member(Anna, 1), Member(p, 4));
		});
		using (ChatClient anna = new ChatClient(server.ChatPort))
		{
			// Anna is in the clan room before the client sends, so she receives the message.
			anna.Send(new { action = "join", room = clan.id, main = true });
			RunUntil(() => ChatManager.Instance.IsConnected);
			Tap("InboxButton");
			Tap("clanChatTabButton");
			Type("DarkChatView(Clone)/chatText", "Hello clan");
			Tap("DarkChatView(Clone)/chatButton");
			RunUntil(() => anna.Got(m => (string)m["message"]["message"] == "Hello clan"));
			// The message must reach the clan room carrying the text and this player's uuid as its
			// sender.
			Assert.True(anna.Got(m => (string)m["message"]["message"] == "Hello clan" && (int)m["message"]["sender"] == me && (string)m["room"] == clan.id));

			// Anna's reply is formatted like a client's: a USER message with her name and uuid.
			anna.Send(new { action = "say", room = clan.id, message = ChatManager.Instance.messageFormat.Replace("%MESSAGE%", "Welcome").Replace("%NAME%", "Anna Friend")
				.Replace("%ID%", Anna.uuid.ToString()).Replace("%PARAMS%", "\"4\"").Replace("%TYPE%", "USER").Replace("%SAVE%", "1") });
			// Rows are newest first: Anna's "Welcome" at 0 and the player's own message at 1.
			RunUntil(() => Find("MultipurposeClanEntryUI(Clone)[1]") != null && TextAt("MultipurposeClanEntryUI(Clone)[0]/messageText") == "Welcome");
			Assert.Equal("Welcome", TextAt("MultipurposeClanEntryUI(Clone)[0]/messageText"));
			Assert.Equal("Hello clan", TextAt("MultipurposeClanEntryUI(Clone)[1]/messageText"));
		}
	}

	[Fact]
	public void AcceptingAndRejectingJoinRequestsWithTheChatOpenListsTheRest()
	{
		Clan clan = null;
		BootToWorldMap(p => {
			p.exp = 800;
			clan = AddClan("Knights", 1, Member(p, 1));
		});
		RunUntil(() => ChatManager.Instance.IsConnectedTo(clan.id) && ChatManager.Instance.IsConnected);
		// Requests go through the API with the requester's token, while the client is the clan's
		// leader.
		Api(Ben, "APIJoinClanRequest", "clan_id", clan.id, "password", "undefined", "message", "Join request sent");
		// A request is known by its second (its timestamp): the second comes a second later.
		System.Threading.Thread.Sleep(1000);
		Api(Anna, "APIJoinClanRequest", "clan_id", clan.id, "password", "undefined", "message", "Join request sent");
		Tap("InboxButton");
		Tap("clanChatTabButton");
		// Waits until the second row, Ben's request, shows its accept button.
		RunUntil(() => Find("MultipurposeClanEntryUI(Clone)[1]/joinClanButtons/acceptButton") != null);
		// The newest first: Anna's request, then Ben's.
		Tap("MultipurposeClanEntryUI(Clone)[1]/joinClanButtons/acceptButton");
		// Ben's joining, then Anna's request: Ben's request goes once the chat has the removal.
		RunUntil(() => Find("MultipurposeClanEntryUI(Clone)[2]") == null && Find("MultipurposeClanEntryUI(Clone)[1]/joinMessage") != null && TextAt("MultipurposeClanEntryUI(Clone)[1]/joinMessage").Contains("Anna Friend"));

		// Ben becomes a member (role 4), and Anna's request is now in row 1.
		Assert.Equal(4, clan.members[Ben.uuid]);
		Assert.Contains("Anna Friend", TextAt("MultipurposeClanEntryUI(Clone)[1]/joinMessage"));
		Tap("MultipurposeClanEntryUI(Clone)[1]/joinClanButtons/rejectButton");
		// Rejecting removes Anna's row. No request is left, Anna is not a member, and Ben's name
		// shows in the remaining row.
		RunUntil(() => Find("MultipurposeClanEntryUI(Clone)[1]") == null);

		Assert.Empty(clan.requests);
		Assert.False(clan.members.ContainsKey(Anna.uuid));
		Assert.Contains("Ben Friend", TextAt("MultipurposeClanEntryUI(Clone)/userNameText"));
	}
	#endregion

	#region Facebook and friends
	/// <summary>
	/// The Facebook id the login gives this player, as the link asserts below show.
	/// </summary>
	const string LocalFacebookId = "1000000000000001";

	// The friends dialog from the world map, logged in to Facebook from its friends tab.
	void LogInFromTheFriendsDialog()
	{
		Tap("FriendsButton");
		Tap("friendPlayerLoginFacebookDummyContainer/facebookLogin/facebookLoginButton");
		// Waits for three rows: the player and the two friends who play.
		RunUntil(() => Find("friendPlayerListParent/friendPlayerItemPrefab(Clone)[2]") != null);
	}

	[Fact]
	public void FacebookLogInLinksTheAccountAndListsTheFriendsWhoPlayByLevel()
	{
		int me = BootToWorldMap(p => p.exp = 800);
		LogInFromTheFriendsDialog();

		Assert.Equal(LocalFacebookId, server.State.Players[me].facebook_id);
		// The link stores the Facebook id and both friends' ids, compared regardless of order.
		Assert.Equal(new[] { Anna.facebook_id, Ben.facebook_id }.OrderBy(x => x), server.State.Players[me].socialFriends.OrderBy(x => x));
		Assert.Equal(server.State.Players[me].username, TextAt("friendPlayerItemPrefab(Clone)[0]/txtFriendName"));
		// The player's own row shows level 5 for the 800 exp that setUp gave.
		Assert.Equal("5", TextAt("friendPlayerItemPrefab(Clone)[0]/txtFriendLevel"));
		Assert.Equal("Anna Friend", TextAt("friendPlayerItemPrefab(Clone)[1]/txtFriendName"));
		Assert.Equal("Ben Friend", TextAt("friendPlayerItemPrefab(Clone)[2]/txtFriendName"));
		Assert.Equal(2, SocialFriendsService.Instance.friends.Count);
	}

	[Fact]
	public void LoggingInAgainFromTheSettingsAfterALogOutShowsTheConnectedState()
	{
		BootToWorldMap(p => p.exp = 800);
		Tap("SettingsButton");
		Tap("DarkDialogSettings/facebookButton");
		// The settings button toggles: "Log out" while logged in, "Connect" after logging out.
		RunUntil(() => TextAt("DarkDialogSettings/facebookButton/label") == "Log out");
		Tap("DarkDialogSettings/facebookButton");
		Assert.Equal("Connect", TextAt("DarkDialogSettings/facebookButton/label"));

		Tap("DarkDialogSettings/facebookButton");
		RunUntil(() => TextAt("DarkDialogSettings/facebookButton/label") == "Log out");
		Assert.Equal("Log out", TextAt("DarkDialogSettings/facebookButton/label"));
		// The second login stores its id again as the client's InitialFacebookID.
		Assert.Equal(LocalFacebookId, ClientSetting.Instance.InitialFacebookID);
		Tap("DarkDialogSettings/facebookButton");
		Assert.False(FB.IsLoggedIn);
	}

	[Fact]
	public void ALogInAgainEndsOnce()
	{
		BootToWorldMap(p => p.exp = 800);
		Tap("SettingsButton");
		Tap("DarkDialogSettings/facebookButton");
		RunUntil(() => TextAt("DarkDialogSettings/facebookButton/label") == "Log out");
		Tap("DarkDialogSettings/facebookButton");
		int ended = 0;
		// Counted from the second login only, so the first login's event doesn't count.
		ApiHandleService<FacebookService>.Instance.FacebookLoginEvent += () => ended++;

		Tap("DarkDialogSettings/facebookButton");
		// Three engine seconds leave time for any repeat of the event; exactly one is expected.
		EngineHost.Run(3f);
		Assert.Equal(1, ended);
	}

	[Fact]
	public void AFacebookAccountOfAnotherPlayerIsTakenOnlyAfterTheWarning()
	{
		GameServerStub.Player other = server.State.NewPlayer("Other");
		other.facebook_id = LocalFacebookId;
		other.new_user = false;
		// The throwaway tutorial-done player only supplies the lesson list, so the other account
		// boots without the tutorial.
		foreach (string lesson in server.State.Players[Boot.PlayerWithTutorialDone(server)].lessons) other.lessons.Add(lesson);
		int me = BootToWorldMap();
		Tap("FriendsButton");
		Tap("friendPlayerLoginFacebookDummyContainer/facebookLogin/facebookLoginButton");
		RunUntil(() => Find("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton") != null);
		// The login stops at a warning, and nothing is linked to this player yet.
		Assert.Null(server.State.Players[me].facebook_id);

		Tap("LondonDarkRibbonDialog/buttonsContainer/yesButtonContainer/yesButton");
		// After yes, the game switches to the other account. The loop runs up to 300 engine
		// seconds until the world map shows with that account's uuid.
		for (int second = 0; second < 300 && !(Application.loadedLevelName == "WorldMap" && ApiHandleService<PlayerService>.Instance.player.user.uuid == other.uuid); second++) EngineHost.Run(1f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.Equal(other.uuid, ApiHandleService<PlayerService>.Instance.player.user.uuid);
		// The switched uuid is saved as the client's InitialUUID.
		Assert.Equal(other.uuid, ClientSetting.Instance.InitialUUID);
	}

	[Fact]
	public void InvitingFacebookFriendsSendsEachOneInviteAndCountsThemInvited()
	{
		int me = BootToWorldMap(p => p.exp = 800);
		LogInFromTheFriendsDialog();
		Tap("tabButtonsContainer/TabButton(Clone)");
		EngineHost.Run(1f);
		Assert.Equal("Carla Invitable", TextAt("FriendItem(Clone)[0]/friendName"));
		// Both invitable friends start selected, and the prize shown is twice the invite reward.
		Assert.Equal("2 selected", TextAt("TabInviteAllFriends(Clone)/txtSelectedCount"));
		Assert.Equal("+" + 2 * GameConfig.Instance.FacebookInviteReward, TextAt("TabInviteAllFriends(Clone)/txtTotalPrizeInvite"));

		Tap("FriendItem(Clone)[1]/checkFriend");
		// Unticking the second friend leaves one selected, so only Carla's id is sent.
		Assert.Equal("1 selected", TextAt("TabInviteAllFriends(Clone)/txtSelectedCount"));
		Tap("inviteFriends/inviteButton");

		Assert.Equal(new[] { "AaInvitable0001" }, server.State.Players[me].invitedFacebookIds);
		// The invited friend leaves the list, and only Dan remains.
		Assert.Equal("Dan Invitable", TextAt("FriendItem(Clone)[0]/friendName"));
		Assert.Null(Find("FriendItem(Clone)[1]"));
	}

	[Fact]
	public void TheInviteTabCountsInvitedAndJoinedFriends()
	{
		BootToWorldMap(p => p.exp = 800);
		LogInFromTheFriendsDialog();
		Tap("tabButtonsContainer/TabButton(Clone)");
		// Before inviting, 2 of 4 are invited and both invited have joined; inviting the rest
		// gives 4/4 invited and 2/4 joined.
		Assert.Equal("Invited 2/4 friends", TextAt("TabInviteAllFriends(Clone)/txtInvited"));
		Assert.Equal("Joined 2/2 friends", TextAt("TabInviteAllFriends(Clone)/txtJoined"));

		Tap("inviteFriends/inviteButton");
		Assert.Equal("Invited 4/4 friends", TextAt("TabInviteAllFriends(Clone)/txtInvited"));
		Assert.Equal("Joined 2/4 friends", TextAt("TabInviteAllFriends(Clone)/txtJoined"));
		Assert.Equal(1f, Find("TabInviteAllFriends(Clone)/progressInvited1").GetComponent<UnityEngine.UI.Image>().fillAmount);
		// The second progress bar is compared to three decimal places.
		Assert.Equal(1f / 7, Find("TabInviteAllFriends(Clone)/progressInvited2").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
	}

	[Fact]
	public void FameGoesToAFriendOnceUntilTheDelayIsOver()
	{
		int me = BootToWorldMap(p => p.exp = 800);
		LogInFromTheFriendsDialog();
		int fame = server.State.Players[me].soft2, trophies = server.State.Players[me].trophies;
		// The request button on Anna's row (index 1) sends fame to her.
		Tap("friendPlayerItemPrefab(Clone)[1]/requestButton");

		Assert.True(server.State.Players[me].fameSent.ContainsKey(Anna.uuid));
		Assert.Contains("Anna Friend", TextAt("LondonDarkRibbonDialog/content"));
		Assert.Contains("Receive 10 fame", TextAt("LondonDarkRibbonDialog/content"));
		// The sender gains 10 fame (soft2) and no trophies, and Anna's inbox gets exactly one fame
		// entry from the player.
		Assert.Equal(fame + 10, server.State.Players[me].soft2);
		Assert.Equal(trophies, server.State.Players[me].trophies);
		Assert.Single(Anna.inbox, e => e.item_id == "fame" && e.from == me);
		// The button turns non-interactive, so the same friend can't get fame twice before the
		// delay is over.
		Assert.False(Find("friendPlayerItemPrefab(Clone)[1]/requestButton").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void AskingAFriendForStaminaLeavesAnAskInTheirInboxAndTheirSendingGivesItToTheAsker()
	{
		int me = BootToWorldMap(p => p.exp = 800);
		LogInFromTheFriendsDialog();
		int benStamina = Ben.stamina;
		Assert.Equal("Ben Friend", TextAt("friendPlayerItemPrefab(Clone)[2]/txtFriendName"));
		// The stamina button of Ben's row (index 2) asks him for stamina.
		Tap("friendPlayerItemPrefab(Clone)[2]/requestButton/staminaButton");

		// The ask arrives as one STAMINA_ASK entry with a Send action, and Ben's stamina is not
		// touched by it.
		InboxEntry ask = Assert.Single(Ben.inbox, e => e.item_id == "stamina" && e.from == me);
		Assert.Equal("STAMINA_ASK", ask.message);
		Assert.Equal("Energy Request", Util.GetWord(ask.title));
		Assert.Equal((int)ActionType.Send, ask.action_type);
		Assert.Equal(benStamina, Ben.stamina);

		// Ben claims the ask through the API; his own stamina stays the same.
		Api(Ben, "APIClaimInbox", "inbox_ids", "[\"" + ask.id + "\"]");
		Assert.Equal(benStamina, Ben.stamina);
		// The claim puts one STAMINA_GIFT entry with a Claim action in the asker's inbox.
		InboxEntry gift = Assert.Single(server.State.Players[me].inbox, e => e.item_id == "stamina" && e.from == Ben.uuid);
		Assert.Equal("STAMINA_GIFT", gift.message);
		Assert.Equal((int)ActionType.Claim, gift.action_type);
	}

	[Fact]
	public void FriendsShowOnTheWorldMapBesideTheFurthestLevelTheyPlayed()
	{
		BootToWorldMap(p => {
			p.exp = 800;
			// Anna's furthest level is 1-2 and Ben's is 1-1.
			Anna.playedLevels["1-1"] = State.PlayedLevel("1-1", 300, 1);
			Anna.playedLevels["1-2"] = State.PlayedLevel("1-2", 200, 1);
			Ben.playedLevels["1-1"] = State.PlayedLevel("1-1", 100, 1);
		});
		// No friend icons are on the map before the Facebook login.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<FriendItemComponent>());
		LogInFromTheFriendsDialog();

		Vector3 offset = ApiHandleService<LevelService>.Instance.levelComponent.friendIconOffset;
		Vector3[] icons = UnityEngine.Object.FindObjectsOfType<FriendItemComponent>().Select(f => f.transform.position).ToArray();
		// One icon per friend, each placed at its level's button position plus the level
		// component's friendIconOffset.
		Assert.Equal(2, icons.Length);
		Assert.Contains(Find("selectLevelButton").transform.position + offset, icons);
		Assert.Contains(Find("Level 1-2").transform.position + offset, icons);
	}
	#endregion
}
