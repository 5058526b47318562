/*
 * Entry screen for a special-event level: solo play, creating a room or joining one, plus a count
 * of existing rooms. Showing subscribes to the room-count event, and FillDialog wires the three
 * buttons and requests the count for the playing level's room ID. Each button drops the
 * subscription, hides this dialog and shows the next one from the hide callback. The next screen
 * is team selection in Host mode, the UIManager's play-game dialog, or LobbyListDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class LondonChooseGameTypeDialog: LondonBaseDarkDialog {
    public Text levelTitle;
    public Button singleButton;
    public Text singleButtontext;
    public Button createButton;
    public Text createButtonText;
    public Button joinButton;
    public Text joinButtonText;
    public Text lobbyCountText;

    /// <summary>
    /// Request object reused across shows; each GetLobbyCount sets its r list to the one room ID.
    /// </summary>
    private LobbyCountObject lobbyCountObject;
    /// <summary>
    /// Null means no count has arrived yet, and the label is then blank.
    /// </summary>
    private int? lobbyCount;

    private LevelVO level;

    public static LondonChooseGameTypeDialog Init(MainDialogsSet ds) {
        LondonChooseGameTypeDialog d = InfinityDialogAbstractClass.Init<LondonChooseGameTypeDialog>("LondonSimpleDarkDialog", ds, "DarkCoopGameTypeDialog");
        return d;
    }

    public static LondonChooseGameTypeDialog Init() {
        LondonChooseGameTypeDialog d = InfinityDialogAbstractClass.Init<LondonChooseGameTypeDialog>("LondonSimpleDarkDialog", "DarkCoopGameTypeDialog");
        return d;
    }

    public override void InitializeDialog() {
        base.InitializeDialog();
        headerBottomBorder.SetActive(true);
    }

    protected override void Showing() {
        base.Showing();

        ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent += GetLobbyCountCompleted;
        
        FillDialog();
    }

    /// <summary>
    /// For example, 3 displays "3", and null displays an empty label.
    /// </summary>
    public void SetLobbyCount(int? count) {
        lobbyCount = count;
        string lobbyCountStr = string.Empty;
        if (lobbyCount != null) {
            lobbyCountStr = lobbyCount.ToString();
        }
        lobbyCountText.text = lobbyCountStr;
    }

    private void FillDialog()
    {
        SetButton(createButton, new UnityEngine.Events.UnityAction(OpenTeamSelectDialog), string.Empty);
        SetButton(singleButton, new UnityEngine.Events.UnityAction(SelectHelper), string.Empty);
        SetButton(joinButton, new UnityEngine.Events.UnityAction(OpenLobbyListDialog), string.Empty);

        singleButtontext.text = Util.GetWord("single_mode_button", "Solo Play");
        createButtonText.text = Util.GetWord("create_room_button", "Create Room");
        joinButtonText.text = Util.GetWord("join_room_button", "Join Room");

        this.title.text = Util.GetWord("special_events_button", "Special Events");

        levelTitle.text = ApiHandleService<LevelService>.Instance.GetPlayingLevel().LevelName;

        // Get Lobby Count
        if(lobbyCountObject == null) {
            lobbyCountObject = new LobbyCountObject();
        }

        // level must be set before GetLobbyCount, which reads its id and difficulty.
        level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

        GetLobbyCount();
    }

    private void GetLobbyCount() {
        // The room ID is built from the level's id and difficulty.
        string roomId = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(level.id, level.difficulty);
        lobbyCountObject.r.Clear();
        lobbyCountObject.r.Add(roomId);
        ApiHandleService<LobbyService>.Instance.GetLevelLobbyCount(lobbyCountObject);
    }

    /// <summary>
    /// Only the first dictionary entry is used, and the success flag and exception are not read. A
    /// null or empty dictionary leaves the label unchanged.
    /// </summary>
    private void GetLobbyCountCompleted(bool success, Dictionary<string, int> lobbyCounts, Exception ex) {
        if (lobbyCounts == null || lobbyCounts.Count == 0) {
            return;
        }

        SetLobbyCount(lobbyCounts.First().Value);
    }

    private void OpenTeamSelectDialog() {
        UnSubscribeEvent();

        LondonSelectTeamDialog selectTeamDialog = LondonSelectTeamDialog.Init(dialogSet);
        selectTeamDialog.SetDialogMode(LondonSelectTeamDialog.DialogMode.Host);

        Hide(delegate
        {
            selectTeamDialog.Show();
        });
    }

    private void SelectHelper() {
        UnSubscribeEvent();

        // FindGameObjectWithTag runs when the button is pressed; ShowPlayGameDialog runs only
        // after the hide finishes.
        Hide(GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().ShowPlayGameDialog);
    }

    private void OpenLobbyListDialog() {
        UnSubscribeEvent();

        LobbyListDialog lobbyListDialog = LobbyListDialog.Init(dialogSet);

        Hide(delegate
        {
            lobbyListDialog.Show();
        });
    }

    /// <summary>
    /// Also unsubscribes when the dialog is destroyed without a button press; in C#, removing a
    /// handler that is not attached has no effect.
    /// </summary>
    void OnDestroy () {
        UnSubscribeEvent();
    }

    private void UnSubscribeEvent() {
        ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent -= GetLobbyCountCompleted;
    }
}
