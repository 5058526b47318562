/*
 * An invite entry for a coop mission, whose text names the sender and the level found from
 * parameters[0]. Setup stores the sender ID, level ID and timestamp, and a click on the join
 * button passes these values to JoinLobbyEvent subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatJoinCoopUI : ChatEntryUI
{
	public delegate void JoinLobbyHandler(string userID, string levelID, string messageTimestamp);
	public event JoinLobbyHandler JoinLobbyEvent;

	public Button joinButton;
	public Text joinButtonText;

	private string senderID;
	private string levelID;
	private string messageTimestamp;

	public override void SetupChatEntry(ChatMessageVO chatMessage)
	{
		string levelName = string.Empty;
		// parameters must contain at least one item, the level ID.
		this.levelID = chatMessage.parameters [0];
        LevelVO currentLevel = ApiHandleService<LevelService>.Instance.GetLevel(levelID);

        // An unknown level ID leaves the level name empty in the text and does not stop the setup.
        if (currentLevel != null)
        {
            levelName = currentLevel.LevelName;
        }

		this.joinButtonText.text = Util.GetWord("join_lobby", "Join Lobby");

		base.SetupChatEntry(chatMessage);
		this.senderID = chatMessage.sender + string.Empty;
		this.messageTimestamp = chatMessage.sent_timestamp;
		this.messageText.text = String.Format(Util.GetWord("created_coop_room", "{0} is inviting friends to join the mission {1}!"), chatMessage.sender_name, levelName);
		// The listener from an earlier setup is removed first, so a recycled entry
		// raises JoinLobbyEvent once per click.
		joinButton.onClick.RemoveListener(JoinLobby);
		joinButton.onClick.AddListener(JoinLobby);
    }


    void JoinLobby()
    {
        if (JoinLobbyEvent != null)
        {
            JoinLobbyEvent(senderID, levelID, messageTimestamp);
        }
    }
}
