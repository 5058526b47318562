/*
 * Maps chat message type strings to item layouts and prepares multipurpose entries for them.
 * GetChatEntry creates a new entry from a named prefab, while SetupChatEntry configures an entry
 * the scroll list already holds. Each has one overload for lobby ChatMessageObject data and one
 * for clan ChatMessageVO data. All four return null for a type missing from the map. All four
 * switch a user message sent by the local player to the current-user layout before the entry fills
 * its text.
 */
using UnityEngine;
using System.Collections.Generic;




public class ChatEntryFactory : MonoBehaviour
{
	/// <summary>
	/// The keys also decide which types can be shown: joinMessageRemoved and removeJoinCoop are not
	/// listed, so those messages get no entry.
	/// </summary>
	public Dictionary<string, ItemType> prefabsPaths = new Dictionary<string, ItemType>()
    {
		{ChatMessageTypes.currentUser, ItemType.CURRENT_USER},
		{ChatMessageTypes.user, ItemType.USER},
		{ChatMessageTypes.joinImmediate, ItemType.JOIN_IMMEDIATE},
		{ChatMessageTypes.join, ItemType.JOIN},
		{ChatMessageTypes.joinAccepted, ItemType.JOIN_ACCEPTED},
		{ChatMessageTypes.reject, ItemType.REJECT},
		{ChatMessageTypes.changedMemberRole, ItemType.CHANGED_ROLE},
		{ChatMessageTypes.leave, ItemType.LEAVE},
		{ChatMessageTypes.kickOut, ItemType.KICK_OUT},
        { ChatMessageTypes.joinCoopRoom, ItemType.JOIN_COOP_ROOM}
    };


	public GameObject GetChatEntry(ChatMessageObject message)
	{
		if(prefabsPaths.ContainsKey(message.ty))
        {
            GameObject entry = PrefabManager.Instance.GetPrefabInstanceByName("MultipurposeClanEntryUI");
            ChatDefaultEntryUI entryUI = entry.GetComponent<ChatDefaultEntryUI>();
            // The lobby overloads compare IDs as strings, while the clan overloads compare sender
            // with the uuid directly.
            if (message.ty == ChatMessageTypes.user && message.u == ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString())
            {
				// The current-user layout is given null in place of the message text.
				entry.GetComponent<ChatMultipurposeItemUI> ().SetItemType (prefabsPaths [ChatMessageTypes.currentUser], null);
            }
			else
            {
				entry.GetComponent<ChatMultipurposeItemUI> ().SetItemType (prefabsPaths [message.ty], message.m);
            }
            
            entryUI.SetupChatEntry(message);
            
            return entry;
            
		}

		return null;
	}
    public ChatEntryUI SetupChatEntry(ChatEntryUI chatEntry, ChatMessageObject message)
    {
        // Nothing is created here: the caller's pooled entry is configured in place and returned.
        if (prefabsPaths.ContainsKey(message.ty))
        {
            if (message.ty == ChatMessageTypes.user && message.u == ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString())
            {
                chatEntry.gameObject.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[ChatMessageTypes.currentUser], null);
            }
            else
            {

                chatEntry.gameObject.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[message.ty], message.m);
            }
            chatEntry.SetupChatEntry(message);
            return chatEntry;
        }

        return null;
    }



    /// <summary>
    /// Returns the ChatEntryUI component instead of the GameObject that the lobby overload returns.
    /// </summary>
    public ChatEntryUI GetChatEntry(ChatMessageVO message)
    {
        if (prefabsPaths.ContainsKey(message.type))
        {
            GameObject entry = PrefabManager.Instance.GetPrefabInstanceByName("MultipurposeClanEntryUI");
            ChatEntryUI entryUI = entry.GetComponent<ChatEntryUI>();
            if (message.type == ChatMessageTypes.user && message.sender == ApiHandleService<PlayerService>.Instance.player.user.uuid)
            {
                entry.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[ChatMessageTypes.currentUser], null);
            }
            else
            {
                entry.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[message.type], message.message);
            }

            entryUI.SetupChatEntry(message);

            return entryUI;

        }

        return null;
    }
    public ChatEntryUI SetupChatEntry(ChatEntryUI chatEntry, ChatMessageVO message)
    {
        if (prefabsPaths.ContainsKey(message.type))
        {
            if (message.type == ChatMessageTypes.user && message.sender == ApiHandleService<PlayerService>.Instance.player.user.uuid)
            {
                chatEntry.gameObject.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[ChatMessageTypes.currentUser], null);
            }
            else
            {
                chatEntry.gameObject.GetComponent<ChatMultipurposeItemUI>().SetItemType(prefabsPaths[message.type], message.message);
            }
            chatEntry.SetupChatEntry(message);
            return chatEntry;
        }

        return null;
    }




    private ChatEntryUI InstantiatePrefab(string prefabName)
	{
		GameObject entry = PrefabManager.Instance.GetPrefabInstanceByName("MultipurposeClanEntryUI");
		
		return entry.GetComponent<ChatEntryUI>();
	}
}
