/*
 * Tabbed co-op room dialog that embeds a LobbyDialogContent prefab and asks for confirmation
 * before the room is left. While it is shown, a tap on the shared dialog background opens the
 * leave confirmation, and Closing restores the usual Back behaviour. The embedded content is
 * visible only while the private chat tab is current. Destruction is announced through
 * LobbyDialogDestroyedEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyTabDialog : TabBaseDialogClass {

    public delegate void LobbyDialogDestroyedHandler();

    public event LobbyDialogDestroyedHandler LobbyDialogDestroyedEvent;

    public LobbyDialogContent lobbyUI;

    public GameObject lobbyUIContainer;

    public static LobbyTabDialog Init(MainDialogsSet ds)
    {
        LobbyTabDialog d = InfinityDialogAbstractClass.Init<LobbyTabDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, "LobbyTabDialog");

        // The content is created inside Init, so lobbyUI already exists when FillDialog uses it
        // during Showing.
        d.lobbyUI = Util.CreatePrefab<LobbyDialogContent>("LobbyDialogContent", d.lobbyUIContainer.transform);

        return d;
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();

        // The close button goes through the leave confirmation instead of closing at once.
        SetButton(this.closeButton, new UnityEngine.Events.UnityAction(() => RaiseCloseLobbyDialog()), string.Empty);
    }

    protected override void Closing()
    {
        // Without restoring Back here, background taps would keep opening the leave confirmation
        // after this dialog has closed.
        dialogSet.dialogsBackground.onClick.RemoveAllListeners();
        dialogSet.dialogsBackground.onClick.AddListener(new UnityEngine.Events.UnityAction(dialogSet.Back));
        base.Closing();
    }

    private void RaiseCloseLobbyDialog() {
        LondonRibbonDialog dialog = LondonRibbonDialog.Init(string.Empty);
        dialog.content.text = Util.GetWord("confirm_close_lobby_dialog", "Are you sure you want to leave the co-op room?");
        dialog.title.text = Util.GetWord("confirm_close_title", "Leave Co-op Room");

        // Yes closes the confirmation and then calls this dialog's CloseAllDialogs; No only backs
        // out of the confirmation.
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

    protected override void Showing() {
        base.Showing();

        FillDialog();
        this.dialogEvents.RaiseDataLoadedEvent();

        dialogSet.dialogsBackground.onClick.RemoveAllListeners();
        dialogSet.dialogsBackground.onClick.AddListener(new UnityEngine.Events.UnityAction(RaiseCloseLobbyDialog));
    }

    protected override void Shown() {
        base.Shown();

        LobbyManager.Instance.UpdateLobbySlots();
    }

	/// <summary>
	/// The title stays empty when playLevelId does not resolve to a level. The play button's
	/// listeners are cleared, and none are added here.
	/// </summary>
	private void FillDialog ()
    {
        string tLevelTitle = string.Empty;
        LevelVO tLevel = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);
        if (tLevel != null) {
            tLevelTitle = tLevel.LevelName;
        }

        this.title.text = tLevelTitle;
        
        lobbyUI.playGameButton.playButton.onClick.RemoveAllListeners();
    }

    public void SetupLobbyChat(string lobbyRoomID) {
        GetTab<TabLobbyPrivateChatUI>().SetupChat(lobbyRoomID);
    }

    protected override bool ChangeTab(int index) {
        // The base switch runs first so that CurrentTab is already the new tab when container
        // visibility is decided.
        bool result = base.ChangeTab(index);
        lobbyUIContainer.gameObject.SetActive(CurrentTab is TabLobbyPrivateChatUI);
        return result;
    }

    /// <summary>
    /// Raised however the dialog ends, as long as its object is destroyed.
    /// </summary>
    void OnDestroy () {
        if (LobbyDialogDestroyedEvent != null) {
            LobbyDialogDestroyedEvent();
        }
    }
}
