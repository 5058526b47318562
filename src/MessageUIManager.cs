/*
 * Keeps the unread badge in step with InboxService through its change event and opens the inbox
 * dialog. While a dialog is open, its clan chat tab's events are routed to ClanUIManager for join
 * requests and to LevelService and LobbyListDialog for co-op invites. Only one tab is subscribed
 * at a time: opening again, closing or destroying detaches the previous one first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World map messages button: shows how many inbox messages are unread and opens the messages
/// dialog, whose clan chat tab hands join requests to the clan manager and co-op invitations to
/// the lobby list.
/// </summary>
public class MessageUIManager : MonoBehaviour
{
    public GameObject pendingMessageUI;
    public Text pendingMessagesText;
    public ClanUIManager clanManager;

    LondonInboxDialog messageDialog;
    TabClanChatUI clanChatTab;

    void Start()
    {
        // Subscribes before the first update, so a change raised by the refresh just below also
        // reaches the badge.
        ApiHandleService<InboxService>.Instance.OnNumberOfUnreadMessagesChanged += UpdatePendingMessages;
        UpdatePendingMessages();
        ApiHandleService<InboxService>.Instance.RefreshInboxData();
    }

    void OnDestroy()
    {
        ApiHandleService<InboxService>.Instance.OnNumberOfUnreadMessagesChanged -= UpdatePendingMessages;
        // Also detaches from the clan chat tab, so a destroyed manager gets no more clan events.
        UnsubscribeClanChat();
    }

    public void OpenMessageTabDialog()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        messageDialog = LondonInboxDialog.Init(Utilities.GetDS());
        messageDialog.Show();

        // Handlers on a tab from an earlier open are removed first, so reopening never leaves two
        // tabs wired.
        UnsubscribeClanChat();
        // Passing true also finds the tab while it is inactive.
        clanChatTab = messageDialog.GetComponentInChildren<TabClanChatUI>(true);
        if (clanChatTab != null)
        {
            clanChatTab.AcceptJoinRequestEvent += AcceptJoinRequest;
            clanChatTab.RejectJoinRequestEvent += RejectJoinRequest;
            clanChatTab.JoinLobbyEvent += JoinLobby;
        }
    }

    public void CloseMessageTabDialog()
    {
        if (messageDialog != null)
        {
            messageDialog.CloseAllDialogs();
        }
        UnsubscribeClanChat();
    }

    void UpdatePendingMessages()
    {
        int unread = ApiHandleService<InboxService>.Instance.NumberOfUnreadInboxMessages;
        // The badge is hidden at zero; its text is still set.
        pendingMessageUI.SetActive(unread > 0);
        pendingMessagesText.text = unread.ToString();
    }

    void AcceptJoinRequest(string uuid, string timestamp)
    {
        clanManager.AcceptJoinRequest(uuid, timestamp);
    }

    void RejectJoinRequest(string uuid, string timestamp)
    {
        clanManager.RejectJoinRequest(uuid, timestamp);
    }

    /// <summary>
    /// The invitation names the level; the player picks the inviter's room from that level's
    /// lobby list.
    /// </summary>
    void JoinLobby(string userID, string levelID, string messageTimestamp)
    {
        // The level is stored in LevelService before the lobby list opens.
        ApiHandleService<LevelService>.Instance.playLevelId = levelID;
        // Without an open inbox dialog, the default dialog set is used.
        MainDialogsSet ds = messageDialog != null ? messageDialog.dialogSet : Utilities.GetDS();
        LobbyListDialog lobbyListDialog = LobbyListDialog.Init(ds);
        if (messageDialog != null)
        {
            // The lobby list appears only once the inbox has finished hiding.
            messageDialog.Hide(() => lobbyListDialog.Show());
        }
        else
        {
            lobbyListDialog.Show();
        }
    }

    void UnsubscribeClanChat()
    {
        if (clanChatTab == null)
        {
            return;
        }
        clanChatTab.AcceptJoinRequestEvent -= AcceptJoinRequest;
        clanChatTab.RejectJoinRequestEvent -= RejectJoinRequest;
        clanChatTab.JoinLobbyEvent -= JoinLobby;
        // Cleared, so later calls return early until a new tab is wired.
        clanChatTab = null;
    }
}
