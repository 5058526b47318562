/// <summary>
/// Lobby dialog on the base layout. Init instantiates LobbyDialogContent into the dialog's
/// container and keeps it in lobbyUI, which InitializeDialog switches to host mode. Shown and
/// Closing only defer to the base class.
/// </summary>
public class LondonLobbyDialog : LondonBaseDialog 
{
    public LobbyDialogContent lobbyUI;

	public bool isJoin;
	public LobbyCharacterInfoVO currentUserCharacterInfo;
    
    public static LondonLobbyDialog Init()
    {
        LondonLobbyDialog newDialog = Init<LondonLobbyDialog>(LondonLobbyDialog.baseDialogLayoutPrefabName, string.Empty);
        newDialog.lobbyUI = Util.CreatePrefab<LobbyDialogContent>("LobbyDialogContent", newDialog.container.transform);
        return newDialog;
    }
    
    public override void InitializeDialog()
    {
        base.InitializeDialog();
        this.lobbyUI.SetLobbyMode(LobbyDialogContent.LobbyMode.Host);
    }

    protected override void Shown()
    {
        base.Shown();
    }

    protected override void Closing()
    {
        base.Closing();
    }

}
