/*
 * Chat cell for a join request that stores the sender id and send timestamp. For roles allowed to
 * accept requests, it shows accept and reject buttons. Pressing either button swaps the buttons
 * for a loading icon and raises the matching event with the stored id and timestamp. OnDestroy
 * clears both events.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatJoinRequestUI : ChatEntryUI
{
	private string userID;
	private string timestampSent;
	public Button acceptButton;
	public Button rejectButton;
	public Text acceptText;
    public Text rejectText;
    public GameObject buttonsParent;
    public GameObject loadingIcon;

    public delegate void RequestResultHandler(string userID, string timestamp);
    public event RequestResultHandler AcceptRequestEvent;
	public event RequestResultHandler RejectRequestEvent;

	public override void SetupChatEntry(ChatMessageVO chatMessage)
	{
		base.SetupChatEntry(chatMessage);
		// Appending an empty string turns the sender into a string, whatever its type.
		userID = chatMessage.sender + string.Empty;
		timestampSent = chatMessage.sent_timestamp;
		messageText.text = string.Format(Util.GetWord("clan_chat_member_request", "{0} sent a join request!"), chatMessage.sender_name);
	}

	public void SetupButtons(ClanMemberRole role)
	{
		// Roles without accept permission see only the loading icon, because HideButtons turns it
		// on.
		if (!role.GetAcceptJoinRequestPermission())
		{
			HideButtons();
			return;
		}

		ShowButtons();

		// Each call adds one more listener to each button, so calling this twice on one cell
		// raises the event twice per press.
		acceptButton.onClick.AddListener(() => OnAccept());
		rejectButton.onClick.AddListener(() => OnReject());
	}

	private void OnAccept()
	{
		// The buttons are hidden before the event is raised, which blocks a second press while the
		// result is still pending.
		HideButtons();

		if (AcceptRequestEvent != null)
		{
			AcceptRequestEvent(userID, timestampSent);
		}
	}

	private void OnReject()
	{
		HideButtons();

		if (RejectRequestEvent != null)
		{
			RejectRequestEvent(userID, timestampSent);
		}
	}

	private void ShowButtons()
	{
		buttonsParent.SetActive(true);
		acceptText.text = Util.GetWord("accept", "Accept");
		rejectText.text = Util.GetWord("reject", "Reject");
		loadingIcon.SetActive(false);
	}

	private void HideButtons()
	{
        buttonsParent.SetActive(false);
        loadingIcon.SetActive(true);
    }

	private void OnDestroy() {
		AcceptRequestEvent = null;
		RejectRequestEvent = null;
    }
}
