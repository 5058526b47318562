/*
 * Chat tab that tags each sent message with the sender's clan role ID and ignores chat errors.
 */
using UnityEngine;

public class TabLobbyPrivateChatUI : BaseChatTab 
{
	protected override void SendMessage ()
	{
		messageParameters = "\"" + ((int)ClanService.Instance.MyClanMember.memberRole.roleID) + "\"";
		base.SendMessage();
	}

	protected override void ChatErrorHandler(ChatError error)
	{
	}
}
