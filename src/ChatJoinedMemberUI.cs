/*
 * Formats a member-joined entry from a localized template and the sender's name.
 */
using UnityEngine;

public class ChatJoinedMemberUI : ChatEntryUI
{
	public override void SetupChatEntry (ChatMessageVO chatMessage)
	{
		base.SetupChatEntry(chatMessage);
		this.messageText.text = string.Format(Util.GetWord("clan_chat_member_joined", string.Empty), chatMessage.sender_name);
	}
}
