/*
 * Formats a member-left entry from a localized template and the sender's name.
 */
using UnityEngine;

public class ChatLeaveMemberUI : ChatEntryUI
{
	public override void SetupChatEntry (ChatMessageVO chatMessage)
	{
		base.SetupChatEntry(chatMessage);
		this.messageText.text = string.Format(Util.GetWord("clan_chat_member_left", string.Empty), chatMessage.sender_name);
	}
}
