/*
 * Team selection before entering a lobby. Callers set the mode, and for guests the lobby id,
 * before the dialog shows. Showing subscribes to the lobby service's created and joined events and
 * wires the proceed button to create or join with the chosen teams. When the service reports the
 * lobby, the dialog unsubscribes, hides, and then hands the lobby to LobbyManager.
 */
using UnityEngine.UI;

public class LondonSelectTeamDialog : LondonBaseDarkDialog
{
    public Text levelName;
    public Text selectTeam;
    public InventoryTeamController teams;
    public Button proceedButton;
    public Text proceedButtonText;

    private string lobbyID;
    /// <summary>
    /// Defaults to Host, the first enum value, when SetDialogMode is never called.
    /// </summary>
    private DialogMode dialogMode;
    private LevelVO level;

    public enum DialogMode
    {
        Host,
        Guest
    }

    public static LondonSelectTeamDialog Init(MainDialogsSet ds)
    {
        LondonSelectTeamDialog newDialog = Init<LondonSelectTeamDialog>("LondonSimpleDarkDialog", ds, "TeamSelectDialog");
        return newDialog;
    }

    public override void InitializeDialog()
    {
        // This is set before the base initialization so it is already in place when that runs.
        this.disableHeaderImage = true;
        base.InitializeDialog();
    }

    protected override void Showing()
    {
        base.Showing();
        ApiHandleService<LobbyService>.Instance.OnLobbyCreatedEvent += OnLobbyCreated;
        ApiHandleService<LobbyService>.Instance.OnLobbyJoinedEvent += OnLobbyJoined;
        FillDialog();
    }

    void FillDialog()
    {
        this.title.text = Util.GetWord("special_events_button", "Special Events");

        if (this.dialogMode == DialogMode.Host)
        {
            SetButton(this.proceedButton, CreateLobby, string.Empty);
        }
        else if (this.dialogMode == DialogMode.Guest)
        {
            SetButton(this.proceedButton, JoinLobby, string.Empty);
        }
        
        this.proceedButtonText.text = Util.GetWord("proceed_text", "Proceed");
        this.levelName.text = ApiHandleService<LevelService>.Instance.GetPlayingLevel().LevelName;
        this.selectTeam.text = Util.GetWord("select_team", "Select a team");
        // The playing level is stored for CreateLobby; guests join by lobbyID instead.
        this.level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();
    }

    public void SetLobbyID(string lobbyID)
    {
        this.lobbyID = lobbyID;
    }

    public void SetDialogMode(DialogMode dialogMode)
    {
        this.dialogMode = dialogMode;
    }

    void CreateLobby()
    {
        ApiHandleService<LobbyService>.Instance.CreateLobby(this.level, this.teams);
    }

    void JoinLobby()
    {
        ApiHandleService<LobbyService>.Instance.JoinLobby(this.lobbyID, this.teams);
    }

    /// <summary>
    /// Both handlers are removed first, so a later lobby event cannot start another hide. The lobby
    /// is created only after the hide completes.
    /// </summary>
    void OnLobbyCreated(LobbyObject lobby)
    {
        this.UnSubscribeEvent();

        this.Hide(delegate
        {
            LobbyManager.Instance.CreateDummyLobby(lobby);
        });
    }

    void OnLobbyJoined(LobbyObject lobby)
    {
        this.UnSubscribeEvent();

        this.Hide(delegate
        {
            LobbyManager.Instance.JoinDummyLobby(lobby);
        });
    }

    /// <summary>
    /// Covers destruction without any lobby event, so the service no longer holds this dialog's
    /// handlers.
    /// </summary>
    void OnDestroy()
    {
        this.UnSubscribeEvent();
    }

    void UnSubscribeEvent()
    {
        ApiHandleService<LobbyService>.Instance.OnLobbyCreatedEvent -= this.OnLobbyCreated;
        ApiHandleService<LobbyService>.Instance.OnLobbyJoinedEvent -= this.OnLobbyJoined;
    }
}
