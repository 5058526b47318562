/*
 * Co-op room screen that shows the playing level, stamina cost, member count, character slots and
 * chat, with Start for the host and Ready for guests. Showing subscribes to LobbyService join,
 * leave, message, destroyed, ready and start events and fills the dialog from
 * LobbyManager.Instance.Lobby. OnDestroy removes those handlers and raises
 * LobbyDialogDestroyedEvent. SetLobbyMode decides which controls are visible, and UpdateLobbyList
 * fills the slots. OnPlayButtonClick tells outside code when the game should begin, which happens
 * when the server's start event arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerLobbyDialog : LondonBaseDarkDialog {

    /// <summary>
    /// Host shows the start button and info text; Guest shows the waiting text; PrepareToPlay shows
    /// the start-now container; Timer, Loading and anything else show "Synchronizing...".
    /// </summary>
    public enum LobbyMode {
        Host,
        Guest,
        PrepareToPlay,
        Timer,
        Loading,
    }

    public delegate void ButtonClickHandler();
    public delegate void LobbyDialogDestroyedHandler();

    /// <summary>
    /// Invoked from OnStart. RaisePlayButtonClick sends a start request only when something has
    /// subscribed to this event.
    /// </summary>
    public event ButtonClickHandler OnPlayButtonClick;

    public Text levelTitle;
    public Button infoButton;
    public Text memberCount;
    public Text infoText;

    /// <summary>
    /// Filled by position in UpdateLobbyList, so it needs at least as many entries as the slot
    /// items passed there.
    /// </summary>
    public List<CharacterCoopItem> characterCoopItems;

    public Button startButton;
    public Text startText;

    public Button readyButton;
    public Text readyText;

    public Text staminaAmount;

    public GameStartNowContainer gameStartNowContainer;
    public Text pleaseWaitText;

    public GameObject loaderContainer;

    public Transform chatMessageList;
    public InputField chatText;
    public Button chatButton;
    private ChatEntryFactory chatEntryFactory;
    private LoopVerticalScrollRect loopScroll;

    [SerializeField]
    private LobbyMode lobbyMode;

    private LevelVO level;
    private LobbyObject lobby;

    public event LobbyDialogDestroyedHandler LobbyDialogDestroyedEvent;

    /// <summary>
    /// Rebuilt on every UpdateLobbyList, mapping each slot's non-empty iuid to the view that shows
    /// it.
    /// </summary>
    private Dictionary<string, CharacterCoopItem> slotOfCharacterID;

    public List<ChatMessageObject> messages = new List<ChatMessageObject>();

    public static MultiPlayerLobbyDialog Init(MainDialogsSet ds) {
        MultiPlayerLobbyDialog d = InfinityDialogAbstractClass.Init<MultiPlayerLobbyDialog>("LondonSimpleDarkDialog", ds, "LobbyDialog");
        return d;
    }

    void Start() {
        // Unity calls Start once before the object's first frame, so the dialog begins in Loading
        // and shows "Synchronizing..." until another mode is set.
        SetLobbyMode(LobbyMode.Loading);
    }

    public override void InitializeDialog() {
        disableHeaderImage = true;
        disableYButton = true;
        disableNButton = true;
        disableCButton = true;
        disableQuestionButton = true;
        disableBackButton = true;

        title.text = Util.GetWord("special_events_button", "Special Events");

        base.InitializeDialog();

        // The close button goes through the leave confirmation instead of closing at once.
        SetButton(closeButton, new UnityEngine.Events.UnityAction(() => RaiseCloseLobbyDialog()), string.Empty);
    }

    protected override void Showing() {
        base.Showing();
        RemoveLobbyHandlers();
        ApiHandleService<LobbyService>.Instance.OnLobbyJoinedEvent += OnLobbyJoined;
        ApiHandleService<LobbyService>.Instance.OnLobbyLeftEvent += OnLobbyLeft;
        ApiHandleService<LobbyService>.Instance.OnMessageReceivedEvent += OnMessageReceived;
        ApiHandleService<LobbyService>.Instance.OnLobbyDestroyedEvent += OnLobbyDestroyed;
        ApiHandleService<LobbyService>.Instance.OnReadyEvent += OnReady;
        ApiHandleService<LobbyService>.Instance.OnStartEvent += OnStart;

        // Listeners are cleared first so that one background tap opens one confirmation.
        dialogSet.dialogsBackground.onClick.RemoveAllListeners();
        dialogSet.dialogsBackground.onClick.AddListener(new UnityEngine.Events.UnityAction(RaiseCloseLobbyDialog));

        FillDialog();
    }

    /// <summary>
    /// The lobby is read from LobbyManager, and the count of lobby.m is shown over five; for
    /// example, three entries show "3/5".
    /// </summary>
    private void FillDialog() {
        lobby = LobbyManager.Instance.Lobby;
        level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

        levelTitle.text = level.LevelName;

        // Stamina
        staminaAmount.text = level.stamina_cost.ToString();

        memberCount.text = lobby.m.Count.ToString() + "/5";

        startText.text = Util.GetWord("lobby_button_start", "Start");

        readyText.text = Util.GetWord("coop_ready", "Ready");

        startButton.onClick.RemoveAllListeners();
        startButton.onClick.AddListener(RaisePlayButtonClick);

        readyButton.onClick.RemoveAllListeners();
        readyButton.onClick.AddListener(RaiseReadyButtonClick);

        // Chat
        chatButton.onClick.RemoveAllListeners();
        // Binds the private SendMessage method below.
        chatButton.onClick.AddListener(SendMessage);
        SetupChat();

        LobbyManager.Instance.UpdateLobbySlots();
    }

    /// <summary>
    /// Adds the chat entry factory only once, so later shows reuse it. OnMessageReceived builds
    /// entries with it.
    /// </summary>
    private void SetupChat() {

        if (chatEntryFactory == null) {
            chatEntryFactory = gameObject.AddComponent<ChatEntryFactory>();
        }
    }

    /// <summary>
    /// A start needs at least one guest player ID and no empty slot; a host alone, for example,
    /// gets the invite message. Passing both checks switches to PrepareToPlay and asks the server
    /// to start lobby.i, and the game begins only when OnStart fires.
    /// </summary>
    private void RaisePlayButtonClick() {
        if (OnPlayButtonClick != null) {

            var playerIDs = LobbyManager.Instance.GetGuestsPlayers();

            if (playerIDs.Length < 1) {
                ShowError(Util.GetWord("not_enought_players", "Invite your friend to the coop game!"));
                return;
            }

            if (LobbyManager.Instance.HasEmptySlot()) {
                ShowError(Util.GetWord("not_enought_characters", "Not enought characters to play the game"));
                return;
            }

            SetLobbyMode(LobbyMode.PrepareToPlay);

            ApiHandleService<LobbyService>.Instance.Start(lobby.i);
        }
    }

    public void RaiseReadyButtonClick() {
        // Hiding Ready at once means one press sends one Ready request.
        readyButton.gameObject.SetActive(false);
        ApiHandleService<LobbyService>.Instance.Ready(lobby.i);
    }

    private void OnReady(string uuid) {
        Debug.Log("User Ready: " + uuid);
    }

    private void OnStart(string uuid) {
        Debug.Log("User Started the game: " + uuid);

        // Any start event, from any user, raises OnPlayButtonClick.
        OnPlayButtonClick();
    }

    public void ShowError(string error) {
        Singleton<InGameNotificationManager>.Instance.ShowMessage(error, InGameNotificationManager.MessageColor.Red);
    }

    public void SetLobbyMode(LobbyMode lobbyMode) {
        this.lobbyMode = lobbyMode;

        // Every control is hidden first so each mode shows only its own; readyButton is hidden in
        // all modes. For example, Host ends with only the start button and info text visible.
        loaderContainer.SetActive(false);

        gameStartNowContainer.gameObject.SetActive(false);
        pleaseWaitText.gameObject.SetActive(false);

        startButton.gameObject.SetActive(false);
        readyButton.gameObject.SetActive(false);
        infoText.gameObject.SetActive(false);

        switch (this.lobbyMode) {
            case LobbyMode.PrepareToPlay:
                gameStartNowContainer.gameObject.SetActive(true);
                break;
            case LobbyMode.Guest:
                pleaseWaitText.gameObject.SetActive(true);
                pleaseWaitText.text = Util.GetWord("waiting_for_the_host", "Waiting for the host to start the game...");
                break;
            case LobbyMode.Host:
                startButton.gameObject.SetActive(true);
                infoText.gameObject.SetActive(true);
                break;
            case LobbyMode.Timer:
            case LobbyMode.Loading:
            default:
                pleaseWaitText.gameObject.SetActive(true);
                pleaseWaitText.text = Util.GetWord("waiting_for_synchronizing", "Synchronizing...");
                break;
        }
    }

    private void RaiseCloseLobbyDialog() {
        LondonRibbonDialog dialog = LondonRibbonDialog.Init(string.Empty);
        dialog.content.text = Util.GetWord("confirm_close_lobby_dialog", "Are you sure you want to leave the co-op room?");
        dialog.title.text = Util.GetWord("confirm_close_title", "Leave Co-op Room");

        dialog.SetButton(dialog.yesButton, new UnityEngine.Events.UnityAction(() =>
        {
            dialog.CloseAllDialogs();

            CloseAllDialogs();
    }), Util.GetWord("confirm_close_lobby", "Yes"));

        dialog.SetButton(dialog.noButton, new UnityEngine.Events.UnityAction(() =>
        {
            dialog.Back();
        }), Util.GetWord("confirm_do_not_close_lobby", "No"));
        dialog.Show();
    }

    /// <summary>
    /// Slot items map to characterCoopItems by position, so three items fill the first three views.
    /// infoText ends up visible whenever any item is an EmptySlotItem, overriding what SetLobbyMode
    /// chose.
    /// </summary>
    public void UpdateLobbyList(List<SlotItemAbstract> slotItems) {
        bool hasEmptySlot = false;
        int itemIndex = 0;

        slotOfCharacterID = new Dictionary<string, CharacterCoopItem>();

        foreach (SlotItemAbstract slotItem in slotItems) {
            characterCoopItems[itemIndex].UpdateCharacterInfo(slotItem);

            if (!string.IsNullOrEmpty(slotItem.slotInfo.iuid)) {
                slotOfCharacterID[slotItem.slotInfo.iuid] = characterCoopItems[itemIndex];
            }

            itemIndex++;

            if (slotItem is EmptySlotItem) {
                hasEmptySlot = true;
            }
        }

        infoText.gameObject.SetActive(hasEmptySlot);
    }

    /// <summary>
    /// Join and leave both replace the shared lobby in LobbyManager, then refresh only the member
    /// count; the slots are not redrawn here.
    /// </summary>
    private void OnLobbyJoined(LobbyObject lobby) {
        LobbyManager.Instance.Lobby = lobby;
        UpdateUI();
    }

    private void OnLobbyLeft(LobbyObject lobby) {
        LobbyManager.Instance.Lobby = lobby;
        UpdateUI();
    }

    /// <summary>
    /// The room is gone, so a red notice is shown and all dialogs are closed.
    /// </summary>
    private void OnLobbyDestroyed(string lobbyID) {
        Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("lobby_does_not_exist", "Lobby does not exist any more"), InGameNotificationManager.MessageColor.Red);
        CloseAllDialogs();
    }

    private void UpdateUI() {
        lobby = LobbyManager.Instance.Lobby;
        memberCount.text = lobby.m.Count.ToString() + "/5";
    }

    private void SendMessage() {
        string message = chatText.text;

        // Empty input sends nothing; the field is cleared before the message is sent.
        if (string.IsNullOrEmpty(message)) {
            return;
        }

        chatText.text = string.Empty;

        ApiHandleService<LobbyService>.Instance.SendMessage(lobby.i, message);
    }

    public void OnMessageReceived(ChatMessageObject message) {
        GameObject entry = chatEntryFactory.GetChatEntry(message);
        entry.transform.SetParent(chatMessageList, false);
        // New entries become the first sibling, so the newest message sits at the top of
        // chatMessageList.
        entry.transform.SetAsFirstSibling();
    }

    void OnDestroy () {
        // The handlers are removed only on destroy, so they stay attached while the dialog is
        // hidden but still alive.
        RemoveLobbyHandlers();
        
        if (LobbyDialogDestroyedEvent != null) {
            LobbyDialogDestroyedEvent();
        }
    }

    void RemoveLobbyHandlers () {
        ApiHandleService<LobbyService>.Instance.OnLobbyJoinedEvent -= OnLobbyJoined;
        ApiHandleService<LobbyService>.Instance.OnLobbyLeftEvent -= OnLobbyLeft;
        ApiHandleService<LobbyService>.Instance.OnMessageReceivedEvent -= OnMessageReceived;
        ApiHandleService<LobbyService>.Instance.OnLobbyDestroyedEvent -= OnLobbyDestroyed;
        ApiHandleService<LobbyService>.Instance.OnReadyEvent -= OnReady;
        ApiHandleService<LobbyService>.Instance.OnStartEvent -= OnStart;
    }
}
