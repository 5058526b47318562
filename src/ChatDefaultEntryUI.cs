/*
 * A multipurpose chat entry that fills its text according to message type and can show accept and
 * reject buttons for join requests. Lobby messages arrive as ChatMessageObject. Clan messages
 * arrive as ChatMessageVO and are converted to that shape, so the same setup runs for both. The
 * join branch keeps the sender ID and timestamp, and the accept and reject handlers pass those
 * stored values to the entry's events. SetupButtons reads item, so a setup must run first to fetch
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatDefaultEntryUI : ChatEntryUI {

	public delegate void RequestResultHandler(string userID, string timestamp);
	public event RequestResultHandler AcceptRequestEvent;
	public event RequestResultHandler RejectRequestEvent;

	public delegate void JoinLobbyHandler(string userID, string levelID, string messageTimestamp);
	public event JoinLobbyHandler JoinLobbyEvent;

	public Text userNameText;
	public Text clanRoleText;

	private string senderID;
	private string levelID;
	private string messageTimestamp;

	public ChatMultipurposeItemUI item;

	enum TextColor {red, yellow};

	/// <summary>
	/// Wraps text in a rich-text color tag: for yellow, a name becomes the yellow opening tag, the
	/// name, then &lt;/color&gt;.
	/// </summary>
	string GetColoredString(string text, TextColor color) {
		string colorActive = "<color=#ffaf3c>";   //yellow
		string colorUnactive = "<color=#ab2c00>"; //red
		string endColor = "</color>";
		string finalText = string.Empty;
		switch(color) {
			case TextColor.red:
				finalText = colorUnactive;
				break;
			case TextColor.yellow:
				finalText = colorActive;
				break;
			default:
				break;
		}

		finalText = finalText + text + endColor;
		return finalText;
	}

	public override void SetupChatEntry (ChatMessageObject chatMessage)
	{
		// item is fetched again on each setup, because SetupButtons, ShowButtons and HideButtons
		// all read it.
		item = GetComponent<ChatMultipurposeItemUI> ();
		if (chatMessage.ty == ChatMessageTypes.user || chatMessage.ty==ChatMessageTypes.currentUser) {
			messageText.text = chatMessage.m;
		} else if (chatMessage.ty == ChatMessageTypes.joinImmediate) {
			messageText.text = string.Format (Util.GetWord ("player_joined_lobby", string.Empty), GetColoredString (chatMessage.n, TextColor.yellow));
		} else if (chatMessage.ty == ChatMessageTypes.join) {
			// Only join requests set the clan badge and store senderID and messageTimestamp for
			// the accept and reject events.
			item.clanBadge.clanBadge.sprite = ClanUtils.GetBadgeSpriteByIndex ( ApiHandleService<ClanService>.Instance.MyClan.clan_logo);
			senderID = chatMessage.u+string.Empty;
			messageTimestamp = chatMessage.t;
			messageText.text = string.Format (Util.GetWord ("clan_chat_member_request", "{0} sent a join request!"), GetColoredString (chatMessage.n, TextColor.yellow));
		} else if (chatMessage.ty == ChatMessageTypes.joinAccepted) {
			messageText.text = string.Format (Util.GetWord ("clan_chat_accepted", string.Empty), GetColoredString (chatMessage.n, TextColor.yellow));
		} else if (chatMessage.ty == ChatMessageTypes.reject) {
			// Rejections, removed join messages and removed coop joins show no text, while
			// changedMemberRole and joinCoopRoom leave the existing text as it was.
			messageText.text = string.Empty;
		} else if ( chatMessage.ty == ChatMessageTypes.changedMemberRole ) {

		} else if (chatMessage.ty == ChatMessageTypes.leave || chatMessage.ty == ChatMessageTypes.kickOut) {
			messageText.text = string.Format (Util.GetWord ("player_left_lobby", string.Empty), GetColoredString (chatMessage.n, TextColor.yellow));
		} else if (chatMessage.ty == ChatMessageTypes.joinMessageRemoved) {
			messageText.text = string.Empty;
		} else if ( chatMessage.ty == ChatMessageTypes.joinCoopRoom ) {
		} else if (chatMessage.ty == ChatMessageTypes.removeJoinCoop) {
			messageText.text = string.Empty;
		} 

		base.SetupChatEntry (chatMessage);

		// The sender ID and the local player's uuid are compared as strings, so the player's own
		// messages show the localized word for "you" instead of a name.
		if (chatMessage.u == ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString ()) {
			userNameText.text = GetColoredString (CSharpSingleton<GameWordService>.Instance.GameWords("you"), TextColor.yellow);
		} else {
			userNameText.text = GetColoredString (chatMessage.n, TextColor.yellow);
		}

	}


	/// <summary>
	/// A clan chat message takes the same setup as a lobby message.
	/// </summary>
	public override void SetupChatEntry (ChatMessageVO chatMessage)
	{
		// The VO's type string becomes ty, so clan messages go through the same type branches.
		SetupChatEntry (new ChatMessageObject { t = chatMessage.sent_timestamp, m = chatMessage.message, u = chatMessage.sender.ToString (), n = chatMessage.sender_name, ty = chatMessage.type });
	}


	void JoinLobby()
	{
		if (JoinLobbyEvent != null)
		{
			JoinLobbyEvent(senderID, levelID, messageTimestamp);
		}
	}


	public void SetupButtons(ClanMemberRole role)
	{
		// For roles without accept permission, the entry shows the loading icon in place of the
		// buttons.
		if(role.GetAcceptJoinRequestPermission()) {
			ShowButtons();
			// Listeners are cleared before new ones are added, so a reused entry raises each event
			// once per click.
			item.joinClanButtons.acceptButton.onClick.RemoveAllListeners();
			item.joinClanButtons.rejectButton.onClick.RemoveAllListeners();
			item.joinClanButtons.acceptButton.onClick.AddListener(() =>
				{
					this.OnAccept();
				});

			item.joinClanButtons.rejectButton.onClick.AddListener(() =>
				{
					this.OnReject();
				});
		} else {
			HideButtons();
		}
	}

	void OnAccept()
	{
		// The buttons are hidden before the event is raised, so this entry cannot be clicked again
		// while the loading icon shows.
		HideButtons();
		if (AcceptRequestEvent != null)
		{
			AcceptRequestEvent(senderID, messageTimestamp);
		}
	}

	void OnReject()
	{
		HideButtons();
		if (RejectRequestEvent != null)
		{
			RejectRequestEvent(senderID, messageTimestamp);
		}
	}

	void ShowButtons()
	{
		item.joinClanButtons.gameObject.SetActive (true);
		item.joinClanButtons.acceptButtonText.text = Util.GetWord("accept", "Accept");
		item.joinClanButtons.rejectButtonText.text = Util.GetWord("reject", "Reject");
		item.loadingIcon.SetActive (false);
	}

	void HideButtons() {
		item.joinClanButtons.gameObject.SetActive(false);
		item.loadingIcon.SetActive(true);
	}

		

	void OnDestroy()
	{
		// Clearing the events drops this entry's references to their subscribers when it is
		// destroyed.
		this.AcceptRequestEvent = null;
		this.RejectRequestEvent = null;
	}

}
