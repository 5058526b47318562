using System;
using System.Collections.Generic;

/// <summary>
/// A chat message as CHAT_MESSAGE_FORMAT writes it and the chat server relays it: its type (see
/// ChatMessageTypes), text, sender and parameters. The room and the sending time come from the
/// envelope around it.
/// </summary>
public class ChatMessageVO
{
	public string Id;
	public string type;
	public string message;
	public int sender;
	public string sender_name;
	public List<string> parameters = new List<string>();

	public string room;
	/// <summary>
	/// The envelope's sentAt as sent (unix seconds); join answers name their request by it.
	/// </summary>
	public string sent_timestamp;
	public DateTime sent_datetime;
	public bool isInvisible;
}
