/*
 * Checks whether a chat message is a command withdrawing an earlier join or co-op join notice, and
 * if so removes that notice from a message list. IsChatMessageDeleteCommand must return true
 * first, as it stores the rule RemoveMessages uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ChatMessageRemover {
	
	ChatMessageVO deleteCommandChatMessage;
	Func<ChatMessageVO, bool> deleteCondition;

	public ChatMessageRemover(ChatMessageVO chatMessage) {
		deleteCommandChatMessage = chatMessage;
	}
	
	public bool IsChatMessageDeleteCommand() {
		
		// check for a delete message command. If one found, figure out the delete condition and store it and return true
		if (deleteCommandChatMessage.type==ChatMessageTypes.joinMessageRemoved) {
			// Matches the join message whose sent timestamp equals the command's first parameter.
			deleteCondition = (message)=>message.type==ChatMessageTypes.join && message.sent_timestamp==deleteCommandChatMessage.parameters[0];
			return true;
		}
		if (deleteCommandChatMessage.type==ChatMessageTypes.removeJoinCoop)  {
			deleteCondition = (message)=>message.type==ChatMessageTypes.joinCoopRoom && message.sent_timestamp==deleteCommandChatMessage.parameters[0];
			return true;
		}
		
		return false;
	}
	
	public bool RemoveMessages(List<ChatMessageVO> listToDelete) {
		// Only the first match is removed, even if several messages match.
		var messageToDelete = listToDelete.Where(deleteCondition).FirstOrDefault();
		if (messageToDelete != null) {
			listToDelete.Remove(messageToDelete);
			return true;
		}
		return false;
	}
	
}
