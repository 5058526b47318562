/// <summary>
/// Counts the clan chat messages that came in since the count was last reset.
/// </summary>
public class ClanChatReceiverManager : BaseMessageReceiverManager
{
	private static int unreadMessages;

	/// <summary>
	/// Starts counting again from none, as when the clan was just loaded.
	/// </summary>
	public static void Reset()
	{
		unreadMessages = 0;
	}

	public override void Init()
	{
		pendingMessages = unreadMessages;
		ChatManager.Instance.ReceivedNewMessageEvent += OnReceivedNewMessage;
	}

	void OnDestroy()
	{
		ChatManager.Instance.ReceivedNewMessageEvent -= OnReceivedNewMessage;
	}

	private void OnReceivedNewMessage(ChatMessageVO chatMessage)
	{
		ClanVO myClan = ApiHandleService<ClanService>.Instance.MyClan;
		if (chatMessage.isInvisible || myClan == null || chatMessage.room != myClan.id)
		{
			return;
		}

		unreadMessages++;
		pendingMessages = unreadMessages;
		OnReceivedNewMessages();
	}
}
