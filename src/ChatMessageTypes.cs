/// <summary>
/// Holds string constants naming chat message kinds: the current user and other users, join
/// requests, acceptance and rejection, role changes, leaving, kick-outs, and joining or removing
/// co-op rooms.
/// </summary>
public class ChatMessageTypes
{

	public static readonly string currentUser = "CURRENT_USER";
	public static readonly string user = "USER";
	public static readonly string joinImmediate = "JOIN_IMMEDIATE";
	public static readonly string join = "JOIN";
	public static readonly string joinAccepted = "JOIN_ACCEPTED";
	public static readonly string reject = "REJECT";
	public static readonly string changedMemberRole = "CHANGED_ROLE";
	public static readonly string leave = "LEAVE";
	public static readonly string joinMessageRemoved = "JOIN_MESSAGE_REMOVED";
	public static readonly string kickOut = "KICK_OUT";
	public static readonly string joinCoopRoom = "JOIN_COOP_ROOM";
	public static readonly string removeJoinCoop = "REMOVE_JOIN_COOP";
}
