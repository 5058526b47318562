using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Keeps per-room chat state in two lists: new (unread) and old (read). A message lives in only one
/// of them, and both lists exist for a room from JoinChatRoom until LeaveChatRoom.
/// </summary>
public class ChatManager
{

    
    public string messageFormat;
    public string defaultChatRoom;
	/// <summary>
	/// Holds the start of a JSON line that could not be parsed alone. Later lines are appended
	/// until the joined text parses, then it is reset to empty.
	/// </summary>
	private string partialJson;
	private bool isReadingMessages;
    private TaskExecutor taskExecutor;
    private object thisLock = new object();
    /// <summary>
    /// Messages of these types are never stored in the room lists. They are only flagged
    /// isInvisible and still raised through ReceivedNewMessageEvent.
    /// </summary>
    private HashSet<string> invisibleChatMessageTypes = new HashSet<string>() { ChatMessageTypes.joinMessageRemoved, ChatMessageTypes.kickOut, ChatMessageTypes.removeJoinCoop };

    private Dictionary<string, List<ChatMessageVO>> oldMessages = new Dictionary<string, List<ChatMessageVO>>();
    private Dictionary<string, List<ChatMessageVO>> newMessages = new Dictionary<string, List<ChatMessageVO>>();


    public delegate void ChangedChatStateHandler(string roomName);
    public delegate void ChatErrorHandler(ChatError exception);
    public delegate void ReceivedNewMessageHandler(ChatMessageVO chatMessage);
    public event ChangedChatStateHandler ReloadChatEvent;
    public event ChangedChatStateHandler LeftRoomEvent;
    public event ReceivedNewMessageHandler ReceivedNewMessageEvent;
    public event ChatErrorHandler ChatErrorEvent;

    /// <summary>
    /// The static constructor on the nested class makes the singleton get built only on first
    /// access to Instance, not when ChatManager is first touched.
    /// </summary>
    private class Nested
	{
        static Nested()
        {
        }

        internal static readonly ChatManager instance = new ChatManager();
    }

    /// <summary>
    /// Property to get instance of Singleton
    /// </summary>
	public static ChatManager Instance
	{
		get
		{
            return Nested.instance;
		}
	}


    /// <summary>
    /// Creates a GameObject holding a TaskExecutor, kept across scenes. Socket callbacks schedule
    /// events through it rather than raising them on the calling thread.
    /// </summary>
    public ChatManager()
    {
        if (taskExecutor == null)
        {
            GameObject holder = new GameObject();
            holder.name = "ChatManagerTaskExecutor";
            GameObject.DontDestroyOnLoad(holder);
            taskExecutor = holder.AddComponent<TaskExecutor>();
        }
    }

    public bool IsConnected
    {
        get
        {
            return Singleton<NetworkManager>.Instance.IsSocketConnected;
        }
    }

    public bool IsConnectedTo(string roomName)
    {
        return Singleton<NetworkManager>.Instance.IsConnectedToSocketRoom(roomName);
    }

    public List<ChatMessageVO> GetOldChatMessages(string roomName)
    {
        if (oldMessages.ContainsKey(roomName))
        {
            List<ChatMessageVO> messages = oldMessages[roomName];
            return messages;
        }
        else
        {
            ConsoleLog.LogError("You still didn't subscribe to chat room " + roomName + "!");
            return null;
        }
    }

    public void RaiseReloadChat(string roomName)
    {
        if (ReloadChatEvent != null)
        {
            ReloadChatEvent(roomName);
        }
    }

    public int GetNewChatMessageNumber(string roomName)
    {
        if (newMessages.ContainsKey(roomName))
        {
            return newMessages[roomName].Count;
        }
        else
        {
            return 0;
        }
    }

    public List<ChatMessageVO> GetNewChatMessages(string roomName)
    {
        if (newMessages.ContainsKey(roomName))
        {
            List<ChatMessageVO> messages = newMessages[roomName];
            return messages;
        }
        else
        {
            ConsoleLog.LogError("You still didn't subscribe to chat room " + roomName + "!");
            return null;
        }
    }

    /// <summary>
    /// Moves every unread message whose Id is not in exclusionMessageIds into the old list. A null
    /// or empty list moves them all. A room that was never joined is ignored.
    /// </summary>
    public void MarkMessagesAsRead(string roomName, List<string> exclusionMessageIds = null)
    {
        if (!newMessages.ContainsKey(roomName))
        {
            return;
        }
        List<ChatMessageVO> messages = new List<ChatMessageVO>();
        List<ChatMessageVO> remainingMessages = new List<ChatMessageVO>();
        foreach (ChatMessageVO message in newMessages[roomName])
        {
            if (!IsMessageInExclusionList(exclusionMessageIds, message.Id))
            {
                messages.Add(message);
            }
            else
            {
                remainingMessages.Add(message);
            }
        }
        // Assumes oldMessages has the room whenever newMessages does, which JoinChatRoom and
        // LeaveChatRoom keep true.
        oldMessages[roomName].AddRange(messages);
        newMessages[roomName] = remainingMessages;
    }
	
	/// <summary>
	/// Moves unread messages sent at or before minDateToBeNewMessage into the old list. Messages
	/// strictly newer stay unread.
	/// </summary>
	public void MarkMessagesAsRead(string roomName, DateTime minDateToBeNewMessage)
    {
        if (!newMessages.ContainsKey(roomName))
        {
            return;
        }
        List<ChatMessageVO> messages = new List<ChatMessageVO>();
        List<ChatMessageVO> remainingMessages = new List<ChatMessageVO>();
        foreach (ChatMessageVO message in newMessages[roomName])
        {
            if (!IsMessageNewerThanDate(message.sent_datetime, minDateToBeNewMessage))
            {
                messages.Add(message);
            }
            else
            {
                remainingMessages.Add(message);
            }
        }
        oldMessages[roomName].AddRange(messages);
        newMessages[roomName] = remainingMessages;
    }
	
	private bool IsMessageNewerThanDate(System.DateTime messageDate, System.DateTime minDateToBeNewMessage)
    {
        return messageDate > minDateToBeNewMessage;
    }
	
    private bool IsMessageInExclusionList(List<string> exclusionMessageIds, string messageId)
    {
        return exclusionMessageIds != null && exclusionMessageIds.Count > 0 && exclusionMessageIds.Contains(messageId);
    }

    /// <summary>
    /// Matching is by reference, not Id, so a separately parsed copy of the same message is not
    /// found.
    /// </summary>
    public void FlagMessageAsOld(string roomName, ChatMessageVO message)
    {
        if (newMessages.ContainsKey(roomName))
        {
            for (int i = 0; i < newMessages[roomName].Count; i++)
            {
                if (newMessages[roomName][i] == message)
                {
                    newMessages[roomName].RemoveAt(i);
                    oldMessages[roomName].Add(message);
                    break;
                }
            }
        }
        else
        {
            ConsoleLog.LogError("You still didn't subscribe to chat room " + roomName + "!");
        }
    }

    /// <summary>
    /// Joining a room that already has lists is a no-op, so the socket room is joined at most once
    /// per join/leave cycle.
    /// </summary>
    public void JoinChatRoom(string roomName, bool mainLobby = false)
    {
        if (!oldMessages.ContainsKey(roomName))
        {
            oldMessages[roomName] = new List<ChatMessageVO>();
            newMessages[roomName] = new List<ChatMessageVO>();
        }
        else
        {
            return;
        }
        Singleton<NetworkManager>.Instance.JoinSocketRoom(roomName, mainLobby, ChatResponseHandler, ChatErrorParser);
    }

    /// <summary>
    /// The lists are removed before LeftRoomEvent fires, so handlers that call GetOldChatMessages
    /// for this room get null.
    /// </summary>
    public void LeaveChatRoom(string roomName)
    {
        oldMessages.Remove(roomName);
        newMessages.Remove(roomName);
        if (LeftRoomEvent != null)
        {
            LeftRoomEvent(roomName);
        }
        Singleton<NetworkManager>.Instance.LeaveSocketRoom(roomName);
        RaiseReloadChat(roomName);
    }

    /// <summary>
    /// Fills the placeholders in messageFormat. Message text is substituted first, so a
    /// %NAME%-style token typed by the user is also replaced. save becomes "1" or "0".
    /// </summary>
    public void SayToChat(string message, string parameters, string roomName, string type, bool save=true)
    {
        string serializedMessage = messageFormat.Replace("%MESSAGE%", message);
		serializedMessage = serializedMessage.Replace("%NAME%", ApiHandleService<PlayerService>.Instance.player.user.username);
		serializedMessage = serializedMessage.Replace("%ID%", ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString());
        serializedMessage = serializedMessage.Replace("%PARAMS%", parameters);
        serializedMessage = serializedMessage.Replace("%TYPE%", type);
        serializedMessage = serializedMessage.Replace("%SAVE%", Convert.ToInt32(save).ToString());

        Singleton<NetworkManager>.Instance.SayToRoom(roomName, serializedMessage);
    }

    public void SayToChat(string message, string parameters, string roomName, bool save = true)
    {
        SayToChat(message, parameters, roomName, ChatMessageTypes.user, save);
    }

    private void ChatErrorParser(Exception e)
    {
        ChatError error = new ChatError(e.ToString());
        taskExecutor.ScheduleTask(new Task(() =>
        {
            if (ChatErrorEvent != null)
            {
                ChatErrorEvent(error);
            }
        }));
    }

    /// <summary>
    /// A message counts as a duplicate when its Id already appears in either the read or the unread
    /// list of the room.
    /// </summary>
    private bool IsDuplicateMessage(string roomName, ChatMessageVO message)
    {
        List<ChatMessageVO> oldMessages = GetOldChatMessages(roomName);
        if (IsDuplicateMessage(oldMessages, message)) { return true; }

        List<ChatMessageVO> newMessages = GetNewChatMessages(roomName);
        if (IsDuplicateMessage(newMessages, message)) { return true; }

        return false;
    }

    private bool IsDuplicateMessage(List<ChatMessageVO> messages, ChatMessageVO message)
    {
        if (messages == null || message == null)
        {
            return false;
        }
        foreach (ChatMessageVO newMessage in messages)
        {
            if (newMessage.Id.Equals(message.Id))
            {
                return true;
            }
        }
        return false;
    }
	
    /// <summary>
    /// May be called off the main thread. The lock keeps partialJson and the room lists consistent
    /// between overlapping responses, and events are only raised through taskExecutor.
    /// </summary>
    private void ChatResponseHandler(string response)
    {
        lock (thisLock)
        {
            // One response can carry several newline-separated JSON messages. A single message can
            // also arrive split across several items or responses.
            foreach (string item in response.Split('\n'))
            {
                try
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }

                    JsonData jsonData = null;
                    try
                    {
                        jsonData = JsonMapper.ToObject(item);
                    }
                    catch (Exception _)
                    {
                        // The first unparseable line starts a new buffer. Each further unparseable
                        // line is appended, and parsing is retried on the whole buffer. For
                        // example, "{\"a\":" then "1}" gives {"a":1}.
                        if (string.IsNullOrEmpty(partialJson))
                        {
                            partialJson = item;  // Readling 1st packet of oversized message
                            continue;
                        }
                        else
                        {
                            partialJson += item; // Appending rest of oversized json and atempting to deserialize
                            try
                            {

                                jsonData = JsonMapper.ToObject(partialJson);
                                partialJson = string.Empty;
                            }
                            catch (Exception __)
                            {
                                continue; // We still haven't encountered last packet of oversized json
                            }
                        }
                    }

                    // Only entries whose context is "user" are chat messages. Everything else is
                    // skipped without any event.
                    if (jsonData["context"].ToString() != "user")
                    {
                        continue;
                    }

                    JsonData messageJson = jsonData["message"];
                    string serializedMessage = string.Empty;
                    // The payload may arrive as a JSON string holding JSON or as an embedded
                    // object. Both are turned into text before mapping to ChatMessageVO.
                    if (messageJson.IsString)
                    {
                        serializedMessage = messageJson.ToString();
                    }
                    else if (messageJson.IsObject)
                    {
                        serializedMessage = messageJson.ToJson();
                    }

                    ChatMessageVO chatMessageVO = JsonMapper.ToObject<ChatMessageVO>(serializedMessage);
                    chatMessageVO.sent_timestamp = jsonData["sentAt"].ToString();

                    chatMessageVO.sent_datetime = Singleton<TimeManager>.Instance.GetDateTimeFromTimestamp((long)jsonData["sentAt"]);

                    string roomName = jsonData["room"].ToString();
                    chatMessageVO.room = roomName;
                    var chatMessageRemover = new ChatMessageRemover(chatMessageVO);
                    // A delete command is tried against the unread list first and the read list
                    // only if nothing was removed there. A reload is raised only when something
                    // was removed.
                    if (chatMessageRemover.IsChatMessageDeleteCommand())
                    {
                        // Indexing by roomName throws for a room with no lists. The outer catch
                        // then logs it and moves on to the next item.
                        if (chatMessageRemover.RemoveMessages(newMessages[roomName]))
                        {
                            taskExecutor.ScheduleTask(new Task(() =>
                            {
                                RaiseReloadChat(roomName);
                            }));
                        }
                        else if (chatMessageRemover.RemoveMessages(oldMessages[roomName]))
                        {
                            taskExecutor.ScheduleTask(new Task(() =>
                            {
                                RaiseReloadChat(roomName);
                            }));
                        }
                    }

                    if (!invisibleChatMessageTypes.Contains(chatMessageVO.type))
                    {
                        if (!IsDuplicateMessage(roomName, chatMessageVO))
                        {
                            newMessages[roomName].Add(chatMessageVO);
                        }
                    }
                    else
                    {
                        chatMessageVO.isInvisible = true;
                    }

					Debug.Log("Message received " + chatMessageVO.message + " from " + chatMessageVO.sender_name);

                    // Raised for every stored, duplicate or invisible message alike, on the
                    // executor rather than the socket thread.
                    taskExecutor.ScheduleTask(new Task(() =>
                    {
                        if (ReceivedNewMessageEvent != null)
                        {
                            ReceivedNewMessageEvent(chatMessageVO);
                        }
                    }));
                }
				catch (Exception e)
				{
					Debug.LogError(e.Message + " >> " + e.StackTrace);
				}
            }
        }
    }

    /// <summary>
    /// Throws for a room that was never joined, because GetNewChatMessages returns null there.
    /// </summary>
    public List<string> GetIdsOfNewMessages(string roomName)
    {
        List<string> ids = new List<string>();
        List<ChatMessageVO> newMessages = GetNewChatMessages(roomName);
        foreach (ChatMessageVO chatMessage in newMessages)
        {
            ids.Add(chatMessage.Id);
        }
        return ids;
    }
}
