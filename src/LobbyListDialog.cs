/*
 * Shows the live list of co-op rooms for the level being played and lets the player pick one to
 * join as a guest. Showing subscribes to four LobbyService events and then requests the list. The
 * list reply rebuilds every row, while the added, removed and count-change events patch single
 * rows held in lobbyList. Picking a room that has space drops the subscriptions and opens team
 * selection in Guest mode with that room's lobby.i. OnDestroy unsubscribes again so a destroyed
 * dialog gets no further callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyListDialog : InfinityVerticalList {
    public Text levelTitle;

    private LevelVO level;
    /// <summary>
    /// Rows currently built under list, kept in step with the child objects so that removal and
    /// count updates can find a row by its lobby.i.
    /// </summary>
    private List<LobbyUIEntry> lobbyList = new List<LobbyUIEntry>();

    public static LobbyListDialog Init(MainDialogsSet ds) {
        LobbyListDialog d = InfinityDialogAbstractClass.Init<LobbyListDialog>("LondonSimpleDarkDialog", ds, "LobbyListDialog");
        return d;
    }

    public override void InitializeDialog() {
        disableHeaderImage = true;
        base.InitializeDialog();
    }

    /// <summary>
    /// The handlers are attached before FillDialog sends the list request, so they are already in
    /// place when the reply comes back.
    /// </summary>
    protected override void Showing() {
        base.Showing();

        ApiHandleService<LobbyService>.Instance.OnLobbyListReceivedEvent += OnLobbyListReceived;
        ApiHandleService<LobbyService>.Instance.OnLobbyAddedEvent += OnLobbyAdded;
        ApiHandleService<LobbyService>.Instance.OnLobbyRemovedEvent += OnLobbyRemoved;
        ApiHandleService<LobbyService>.Instance.OnLobbyMemberCountChangedEvent += OnLobbyMemberCountChanged;

        FillDialog();
    }

    private void FillDialog()
    {
        title.text = Util.GetWord("special_events_button", "Special Events");

        level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

        levelTitle.text = level.LevelName;

        ApiHandleService<LobbyService>.Instance.GetLobbyList(level);
    }

    /// <summary>
    /// Clears both the child objects and lobbyList before rebuilding, so a repeated reply does not
    /// stack duplicate rows. The parameter shadows the field, hence this.lobbyList.
    /// </summary>
    private void OnLobbyListReceived(List<LobbyObject> lobbyList) {
        EraseList(list.transform);
        this.lobbyList.Clear();
        
        foreach (LobbyObject lobby in lobbyList) {
            CreateLobbyEntry(lobby);
        }
    }

    private void OnLobbyAdded(LobbyObject lobby) {
        CreateLobbyEntry(lobby);
    }

    /// <summary>
    /// Walks backwards so that removing from lobbyList does not skip the next element. Every row
    /// whose lobby.i matches is removed, so duplicates all go.
    /// </summary>
    private void OnLobbyRemoved(string lobbyID) {
        for(int i = lobbyList.Count - 1; i >= 0; i--) {
            LobbyUIEntry lobbyUI = lobbyList[i];
            if (lobbyUI.lobby.i == lobbyID) {
                lobbyList.Remove(lobbyUI);
                Destroy(lobbyUI.gameObject);
            }
        }
    }

    private void OnLobbyMemberCountChanged(LobbyObject lobby) {
        foreach(LobbyUIEntry lobbyUI in lobbyList) {
            if (lobbyUI.lobby.i == lobby.i) {
                // Storing the new object on the row means a later click checks the updated lobby.c
                // against the limit of five.
                lobbyUI.lobby = lobby;
                lobbyUI.memberCountText.text = lobby.c.ToString() + "/5";
            }
        }
    }

    /// <summary>
    /// Builds one row. The character info is looked up in the CMS character list by lobby.l.cms_id.
    /// The friend tag is shown only when a friend's uuid string equals lobby.u.
    /// </summary>
    private void CreateLobbyEntry(LobbyObject lobby) {
        LobbyUIEntry lobbyUI = LobbyUIEntry.CreateObject(list.gameObject);
        lobbyUI.lobby = lobby;

        lobbyUI.playerNameText.text = lobby.n;
        CharacterInfoVO tCharacterInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find(x => x.id == lobby.l.cms_id);
        lobbyUI.characterButton.hideInfoIcon = true;
        lobbyUI.characterButton.element.gameObject.SetActive(false);
        lobbyUI.characterButton.SetElement(tCharacterInfo.elemental);
        lobbyUI.characterButton.SetImage(tCharacterInfo.src);
        lobbyUI.characterButton.ShowStars(tCharacterInfo.stars);
        lobbyUI.characterNameText.text = tCharacterInfo.Name;
        lobbyUI.characterLevelText.text = lobby.l.level.ToString();

        // Level
        lobbyUI.characterLevelText.text = String.Format(Util.GetWord("character_level", "Lv. {0}"), lobby.l.level);

        lobbyUI.memberCountText.text = lobby.c.ToString() + "/5";

        var friend = SocialFriendsService.Instance.friends.Find(x => x.user.uuid.ToString() == lobby.u);

        if (friend != null) {
            lobbyUI.friendTag.SetActive(true);
        }

        // Clearing first means a click opens exactly one team selection dialog.
        lobbyUI.lobbyButton.onClick.RemoveAllListeners();
        lobbyUI.lobbyButton.onClick.AddListener(() => {
            OpenTeamSelectDialog(lobbyUI.lobby);
        });

        lobbyList.Add(lobbyUI);
    }

    /// <summary>
    /// At five or more, for example lobby.c of 5 shown as "5/5", the click does nothing.
    /// Unsubscribing first stops list events from touching rows while this dialog hides. Show runs
    /// in the Hide callback, so the next dialog appears only after this one has hidden.
    /// </summary>
    private void OpenTeamSelectDialog(LobbyObject lobby) {
        if (lobby.c >= 5) {
            return;
        }

        UnSubscribeEvent();

        LondonSelectTeamDialog selectTeamDialog = LondonSelectTeamDialog.Init(dialogSet);
        selectTeamDialog.SetDialogMode(LondonSelectTeamDialog.DialogMode.Guest);
        selectTeamDialog.SetLobbyID(lobby.i);

        Hide(delegate
        {
            selectTeamDialog.Show();
        });
    }

    void OnDestroy() {
        UnSubscribeEvent();
    }

    private void UnSubscribeEvent() {
        ApiHandleService<LobbyService>.Instance.OnLobbyListReceivedEvent -= OnLobbyListReceived;
        ApiHandleService<LobbyService>.Instance.OnLobbyAddedEvent -= OnLobbyAdded;
        ApiHandleService<LobbyService>.Instance.OnLobbyRemovedEvent -= OnLobbyRemoved;
        ApiHandleService<LobbyService>.Instance.OnLobbyMemberCountChangedEvent -= OnLobbyMemberCountChanged;
    }
}
