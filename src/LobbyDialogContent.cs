/*
 * Drives what the lobby dialog shows: SetLobbyMode hides every panel and then shows only the one
 * for host, guest, prepare-to-play or synchronizing. Awake replaces the scene's play button with a
 * new prefab instance before Start attaches the click listener, so the listener goes on the new
 * button. A play click reaches OnPlayButtonClick subscribers only when LobbyManager reports at
 * least one guest and no empty slot; otherwise a red notification appears. UpdateLobbyList fills
 * the character items in slot order and indexes them by character id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LobbyDialogContent : MonoBehaviour {
    public GameObject characterList;
    public GameObject playButtonContainer;

    public GameObject loaderContainer;

    public PlayButton playGameButton;
    public Text pleaseWaitText;
    public Text difficulty;

    public GameStartNowContainer gameStartNowContainer;

    private Transform hostItem;

    [SerializeField]
    private LobbyMode lobbyMode;

    public List<CharacterCoopItem> characterCoopItems;
    private Dictionary<string, CharacterCoopItem> slotOfCharacterID;

    public delegate void ButtonClickHandler();

    public event ButtonClickHandler OnPlayButtonClick;

    private void Awake() {
        // The serialized button is discarded and the prefab is parented under playButtonContainer;
        // the loading mode is set afterwards so the first visible state is "Synchronizing...".
        Destroy(playGameButton.gameObject);
        playGameButton = Util.CreatePrefab<PlayButton>("PlayButton", playButtonContainer.transform);
        SetLobbyMode(LobbyMode.Loading);
    }

    private void Start() {
        playGameButton.playButton.onClick.AddListener(RaisePlayButtonClick);
    }

    private void RaisePlayButtonClick() {
        // With no subscribers the click is ignored entirely, and neither check runs.
        if (OnPlayButtonClick != null) {
            int numHumanPlayers = LobbyManager.Instance.GetGuestsPlayers().Length;
            if (numHumanPlayers < 1) {
                ShowError(
                    Util.GetWord(
                        "not_enought_players", 
                        "Invite your friend to the coop game!"
                        )
                    );
            }
            else if (LobbyManager.Instance.HasEmptySlot())
            {
                ShowError(Util.GetWord("not_enought_characters", "Not enought characters to play the game"));
            }
            else
            {
                // Switching mode before raising the event hides playButtonContainer and shows the
                // start countdown panel before subscribers run.
                SetLobbyMode(LobbyMode.PrepareToPlay);
                OnPlayButtonClick();
            }       
        }
    }

    /// <summary>
    /// Clearing all four panels first lets each case enable only what it needs; Timer and any
    /// unlisted value fall through to the synchronizing text.
    /// </summary>
    public void SetLobbyMode(LobbyMode lobbyMode) {
        loaderContainer.SetActive(false);
        gameStartNowContainer.gameObject.SetActive(false);
        pleaseWaitText.enabled = false;
        playButtonContainer.SetActive(false);
        switch (lobbyMode) {
            case LobbyMode.PrepareToPlay:
                gameStartNowContainer.gameObject.SetActive(true);
                break;
            case LobbyMode.Guest:
                
                pleaseWaitText.enabled = true;
                pleaseWaitText.text = Util.GetWord("waiting_for_the_host", "Waiting for the host to start the game...");
                break;
            case LobbyMode.Host:
                pleaseWaitText.enabled = false;
                playButtonContainer.SetActive(true);
                break;
            case LobbyMode.Timer:
            case LobbyMode.Loading:
            default:
                pleaseWaitText.enabled = true;
                pleaseWaitText.text = Util.GetWord("waiting_for_synchronizing", "Synchronizing...");
                break;
        }
    }

    /// <summary>
    /// slotItems must not outnumber characterCoopItems, or the index throws. Items past the last
    /// slot keep their previous info. The id lookup is rebuilt on every call, slots with a null or
    /// empty iuid are left out, and a duplicate iuid maps to the later item.
    /// </summary>
    public void UpdateLobbyList(List<SlotItemAbstract> slotItems) {
        int i = 0;
        slotOfCharacterID = new Dictionary<string, CharacterCoopItem>();
        foreach (SlotItemAbstract slotItem in slotItems) {
            characterCoopItems[i].UpdateCharacterInfo(slotItem);
            if (!string.IsNullOrEmpty(slotItem.slotInfo.iuid)) {
                slotOfCharacterID[slotItem.slotInfo.iuid] = characterCoopItems[i];
            }
            i++;
        }
    }

    public enum LobbyMode { Host, Guest, PrepareToPlay, Timer, Loading }

    public void ShowError(string error) {
        Singleton<InGameNotificationManager>.Instance.ShowMessage(error, InGameNotificationManager.MessageColor.Red, null);
    }
}
