/*
 * Formats a role-change entry from the message's localized template, the sender's name and the
 * localized role in parameters[0].
 */
using UnityEngine;

public class ChatChangedMemberRoleUI : ChatEntryUI
{
	public override void SetupChatEntry (ChatMessageVO chatMessage)
	{
		base.SetupChatEntry(chatMessage);

		string roleKey = chatMessage.parameters[0];
		this.messageText.text = string.Format(Util.GetWord(chatMessage.message, string.Empty), chatMessage.sender_name, Util.GetWord("clan_role_"+roleKey, "undefined"));
	}
}
