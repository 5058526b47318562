/*
 * A tab component that shows one chat room's messages in a recycled scroll list. Awake builds the
 * chat view and subscribes to ChatManager events. SetupChat then binds a room, copies its stored
 * messages into the messages list and builds the scroll list, whose entry callbacks map each
 * scroll index to a message. A new message for the bound room reloads the whole list and resizes
 * the scroll source. Subscriptions are removed in OnDestroy, or when a reload reaches a destroyed
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BaseChatTab : TabContent
{
	protected ChatView chatView;
	protected ChatEntryFactory chatEntryFactory;

	protected string roomName;
	protected string messageParameters;

	private bool chatInitialized = false;

	protected LoopVerticalScrollRect loopScroll;
	public List<ChatMessageVO> messages = new List<ChatMessageVO>();

	protected virtual void Awake()
	{
		// The view must exist before SubscribeToEvents runs, since that method attaches a listener
		// to the view's chat button.
		InstantiateChatView(this.transform);
		SubscribeToEvents();
	}


	protected void SubscribeToEvents()
	{
		ChatManager.Instance.ReloadChatEvent += ReloadChatReceiver;
		ChatManager.Instance.ChatErrorEvent += ChatErrorHandler;
		ChatManager.Instance.ReceivedNewMessageEvent += ReceiveNewMessage;

		chatView.chatButton.onClick.AddListener(() =>
		{
			this.SendMessage();
		});

	}



	protected void InstantiateChatView(Transform parent)
	{
		chatView = ChatView.GetInstance();
		chatView.transform.SetParent(parent);
		chatView.transform.localScale = Vector3.one;
		Util.FitRectTransformToParent(chatView.GetComponent<RectTransform>());
	}


	protected virtual void ReloadChatReceiver(string roomToReload)
	{
		// A destroyed Unity object compares equal to null, so a reload event that reaches a
		// destroyed tab only detaches its handlers.
		if (this == null)
		{
			UnsubscribeToEvents();
		}
		else if (roomName == roomToReload)
		{
			SetupChat(roomName);
		}
	}


	private ChatMessageVO GetMessage(int messagePosition) {
		if(this.messages == null || this.messages.Count==0) {
			return null;
		} else {
			// Scroll positions count from the end of the list: with 5 messages, position 0 reads
			// messages[4] and position 4 reads messages[0].
			return this.messages[this.messages.Count - messagePosition -1];
		}
	}

	private void CreateScrollList()
	{
		if (loopScroll == null) {
			loopScroll = this.chatView.chatMessageList.parent.GetComponent<LoopVerticalScrollRect>();
		}
		EraseList(chatView.chatMessageList);
		// The list is sized from messages.Count, so SetMessage must fill messages before this
		// call.
		loopScroll.InitLoopScrollSinglePrefab("MultipurposeClanEntryUI", 20, this.messages.Count, this.EntryInstantiated, this.EntryRemoved);
	}

	protected void EntryInstantiated(GameObject go) {
		ChatEntryUI chatEntry = go.GetComponent<ChatEntryUI>();
		AddChatEntry(chatEntry, GetMessage(chatEntry.ScrollIndex));
	}
	protected void EntryRemoved(GameObject go) {
		ChatEntryUI chatEntry = go.GetComponent<ChatEntryUI>();
		RemoveChatEntry(chatEntry, GetMessage(chatEntry.ScrollIndex));
	}

	public virtual void SetupChat(string room)
	{
		roomName = room;
		// roomName is stored before the check, so an empty room still overwrites the previously
		// bound room.
		if(string.IsNullOrEmpty(roomName)) {
			ConsoleLog.LogError("Cannot setup chat using null or empty roomName!");
			return;
		}

		if(!ChatManager.Instance.IsConnectedTo(room))
		{
			ConsoleLog.Log("Trying to reload chat but chat is not connected anymore to room " + room);
			return;
		}

		// The factory is added once and reused on later reloads.
		if (chatEntryFactory == null)
		{
			chatEntryFactory = gameObject.AddComponent<ChatEntryFactory>();
		}
		this.SetMessage();
		CreateScrollList();
		if(!chatInitialized)
		{
			chatInitialized = true;
		}

	}

	private void SetMessage() {
		// Clearing first means each call replaces the list with the manager's stored messages
		// instead of appending to it, and every reload also marks the room as read.
		messages.Clear();
		ChatManager.Instance.MarkMessagesAsRead(roomName);
		List<ChatMessageVO> oldMessages = ChatManager.Instance.GetOldChatMessages(roomName);
		if(oldMessages!=null) {
			messages.AddRange(oldMessages);
		}
	}


	private void UnsubscribeToEvents()
	{
		ChatManager.Instance.ReloadChatEvent -= ReloadChatReceiver;
		ChatManager.Instance.ChatErrorEvent -= ChatErrorHandler;
		ChatManager.Instance.ReceivedNewMessageEvent -= ReceiveNewMessage;
	}


	protected virtual void SendMessage()
	{
		string content = chatView.chatText.text;
		if(string.IsNullOrEmpty(content))
		{
			return;
		}
		// An empty input sends nothing, and the input is cleared only after the text has been
		// passed to ChatManager.
		ChatManager.Instance.SayToChat(content, messageParameters, roomName, true);
		chatView.chatText.text = string.Empty;
	}

	protected virtual ChatEntryUI RemoveChatEntry(ChatEntryUI entry, ChatMessageVO message)
	{

		return entry;
	}


	protected virtual ChatEntryUI AddChatEntry(ChatEntryUI entry, ChatMessageVO message)
	{
		// An invisible message hides its entry and skips the factory, and the method returns null.
		if(message.isInvisible)
		{
			entry.gameObject.SetActive(false);
			return null;
		}
		this.chatEntryFactory.SetupChatEntry(entry, message);
		return entry;
	}



	private void ResetZAxis(RectTransform rect)
	{
		Vector3 localPosition = rect.localPosition;
		localPosition.z = 0;
		rect.localPosition = localPosition;
	}


	protected virtual void ReceiveNewMessage(ChatMessageVO chatMessage)
	{
		// Messages that arrive before the first complete SetupChat, or that belong to other rooms,
		// are ignored.
		if (chatInitialized && chatMessage.room == roomName)
		{
			ChatManager.Instance.FlagMessageAsOld(roomName, chatMessage);
			this.UpdateChatMessageList();
		}

	}

	protected void UpdateChatMessageList() {
		SetMessage();
		// The scroll source count is updated after the reload, so it matches the new
		// messages.Count.
		loopScroll.UpdateEntriesSource (messages.Count);
	}


	protected virtual void ChatErrorHandler(ChatError error)
	{

	}


	protected virtual void OnDestroy()
	{
		this.UnsubscribeToEvents();
	}

}
