/*
 * Clan chat tab that shows one of three views: block content when the player has no clan, an error
 * text when chat stays disconnected, or the live chat. Awake subscribes to the network manager's
 * socket reconnect event, which calls SetupUI, and OnDestroy removes that handler. Join request
 * entries get accept and reject buttons based on the local member's role and forward their clicks
 * through AcceptJoinRequestEvent and RejectJoinRequestEvent. Coop room entries forward through
 * JoinLobbyEvent, and each sent message carries the sender's role ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TabClanChatUI : BaseChatTab 
{
	public Text chatBlockedText;
	public Text joinClanButtonText;
	public Text chatNotConnectedErrorText;
	public GameObject blockChatContent;
	public Button joinClanButton;
	/// <summary>
	/// Seconds to wait for a chat connection before the error text is shown.
	/// </summary>
	public float waitForReconnectDelay = 2.0f;

	public delegate void JoinRequestHandler(string uuid, string timestamp);
	public event JoinRequestHandler AcceptJoinRequestEvent;
	public event JoinRequestHandler RejectJoinRequestEvent;

    public delegate void JoinLobbyHandler(string userID, string levelID, string messageTimestamp);
    public event JoinLobbyHandler JoinLobbyEvent;

	protected override void Awake ()
	{
		base.Awake();

		Singleton<NetworkManager>.Instance.OnSocketReconnected += OnConnected;

		SetupTexts();
		SetupClanChat();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removes the handler from the NetworkManager singleton, so a reconnect after this tab is
		// destroyed does not call into it.
		Singleton<NetworkManager>.Instance.OnSocketReconnected -= OnConnected;
	}

	private void SetupTexts()
	{
		// While clans are still locked, the blocked text names the unlock level and the join
		// button is hidden.
		if (ClanService.Instance.IsClanUnlocked)
		{
			this.chatBlockedText.text = CSharpSingleton<GameWordService>.Instance.GameWords("clan_chat_blocked_text");
		}
		else
		{
			this.chatBlockedText.text = string.Format(Util.GetWord("clan_unlocked_at_extended", "Reach Level {0} to be able to join a Clan"), ClanService.Instance.LevelUnlockClan);
			this.joinClanButton.gameObject.SetActive(false);
		}
		
		this.joinClanButtonText.text = CSharpSingleton<GameWordService>.Instance.GameWords("join_clan_tab_name");

		chatNotConnectedErrorText.text = Util.GetWord("chat_not_connected_error", "Couldn't connect to chat. Please try reloading the game.");
		this.chatNotConnectedErrorText.gameObject.SetActive(false);
	}

	public void SetupClanChat()
	{
		string clanID = BaseUserService.ClanID;
		bool hasClan = !string.IsNullOrEmpty(clanID);

		if (!hasClan)
		{
			this.chatView.gameObject.SetActive(false);
			this.blockChatContent.SetActive(true);
		}
		else
		{
			// A disconnected chat gets waitForReconnectDelay seconds before the error is shown. A
			// connected chat is set up at once.
			if (!ChatManager.Instance.IsConnected)
			{
				StartCoroutine(WaitForReconnect(waitForReconnectDelay));
			}
			else
			{
				SetupUI();
			}
		}
	}

	private void OnConnected(NetworkManager sender)
	{
		ConsoleLog.Log("Socket Reconnected");
		SetupUI();
	}

	private void SetupUI()
	{
		string clanID = BaseUserService.ClanID;
		// The clan ID is checked again because OnConnected calls this on every reconnect, even
		// when the player has no clan; in that case nothing changes.
		bool hasClan = !string.IsNullOrEmpty(clanID);

		if (hasClan)
		{
			this.chatView.gameObject.SetActive(true);
			this.blockChatContent.SetActive(false);
			this.chatNotConnectedErrorText.gameObject.SetActive(false);

			SetupChat(clanID);
		}
	}

	protected override void SendMessage ()
	{
		// The role ID is sent as a quoted string; for example, role ID 1 gives the parameter "1"
		// including its quotes.
		messageParameters = "\"" + ((int)ClanService.Instance.MyClanMember.memberRole.roleID) + "\"";
		base.SendMessage();
	}

	protected override ChatEntryUI AddChatEntry (ChatEntryUI entry, ChatMessageVO message)
	{
		ChatEntryUI ce = base.AddChatEntry(entry, message);

		if(ce == null)
		{
			return null;
		}

		//Set role
		ChatDefaultEntryUI specificEntry = ce as ChatDefaultEntryUI;

		if(message.type == ChatMessageTypes.join)
		{
			// The buttons depend on the local player's own clan member record, looked up by uuid
			// string, not on the message sender.
			ClanMemberVO clanMember = ClanService.Instance.GetClanMemberByID(PlayerService.Instance.player.user.uuid.ToString());
			specificEntry.SetupButtons(clanMember.memberRole);

			specificEntry.AcceptRequestEvent += AcceptJoinRequest;
			specificEntry.RejectRequestEvent += RejectJoinRequest;
		}

        if (message.type == ChatMessageTypes.joinCoopRoom)
        {
            specificEntry.JoinLobbyEvent += JoinLobby;
        }

		return entry;
	}

	protected override ChatEntryUI RemoveChatEntry (ChatEntryUI entry, ChatMessageVO message)
	{
		ChatDefaultEntryUI ce = base.RemoveChatEntry(entry, message) as ChatDefaultEntryUI;

		ce.item.loadingIcon.SetActive(false);
		// Unsubscribing here stops an entry that is added again from carrying a second set of
		// handlers.
		ce.AcceptRequestEvent -= AcceptJoinRequest;
		ce.RejectRequestEvent -= RejectJoinRequest;
        ce.JoinLobbyEvent -= JoinLobby;
		
		return entry;
	}

    private void JoinLobby(string userID, string levelID, string messageTimestamp)
    {
        if(JoinLobbyEvent != null)
        {
            JoinLobbyEvent(userID, levelID, messageTimestamp);
        }
    }

	private void AcceptJoinRequest(string userID, string timestamp)
	{
		if(AcceptJoinRequestEvent != null)
		{
			AcceptJoinRequestEvent(userID, timestamp);
		}
	}

	private void RejectJoinRequest(string userID, string timestamp)
	{
		if(RejectJoinRequestEvent != null)
		{
			RejectJoinRequestEvent(userID, timestamp);
		}
	}

	protected override void ChatErrorHandler(ChatError error)
	{
		//Show error
		DisplayChatError();
	}

	private IEnumerator WaitForReconnect(float delay)
	{
		yield return new WaitForSeconds(delay);

		if (!ChatManager.Instance.IsConnected)
		{
			//Show error
			DisplayChatError();
		}
	}

	private void DisplayChatError()
	{
		this.chatView.gameObject.SetActive(false);
		this.blockChatContent.SetActive(false);
		this.chatNotConnectedErrorText.gameObject.SetActive(true);
	}
}
