/*
 * Lobby version of the clan chat. Awake opens chat for the player's clan ID or logs an error,
 * showing the tab reloads the message list, and chat errors are ignored.
 */
using UnityEngine;

public class TabLobbyClanChatUI : BaseChatTab 
{
	protected override void Awake ()
	{
		base.Awake();

		string clanID = BaseUserService.ClanID;

		if(!string.IsNullOrEmpty(clanID))
		{
			SetupChat(clanID);
		}
		else
		{
			ConsoleLog.LogError("Cannot load TabLobbyClanChatUI with null Clan ID!");
		}
	}

	public override void TabShown ()
	{
		base.TabShown();
		UpdateChatMessageList();
	}

	protected override void SendMessage ()
	{
		messageParameters = "\"" + ((int)ClanService.Instance.MyClanMember.memberRole.roleID) + "\"";
		base.SendMessage();
	}

	protected override ChatEntryUI AddChatEntry (ChatEntryUI entry, ChatMessageVO message)
	{
		// Join requests and coop room invites are hidden and not added, so the lobby shows no
		// accept, reject or join buttons.
		if (message.type == ChatMessageTypes.join || message.type == ChatMessageTypes.joinCoopRoom)
		{
			entry.gameObject.SetActive(false);
			return null;
		}
		
		ChatEntryUI ce = base.AddChatEntry(entry, message); 

		return entry;
	}

	protected override ChatEntryUI RemoveChatEntry (ChatEntryUI entry, ChatMessageVO message)
	{
		return base.RemoveChatEntry(entry, message);
	}

	protected override void ChatErrorHandler(ChatError error)
	{
	}
}
