/*
 * Hides the create and join lobby buttons on startup and, when AppConfig.IsProduction is false,
 * shows an unhide button that reveals them after repeated clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyLobbyButtons : MonoBehaviour {
    public Button createLobby;
    public Button joinLobby;
    public Button unhideButton;

    private int clickRemained = 3;

    private void Awake() {
        createLobby.gameObject.SetActive(false);
        joinLobby.gameObject.SetActive(false);
        if (AppConfig.IsProduction) {
            unhideButton.gameObject.SetActive(false);
        }
        else {
            unhideButton.gameObject.SetActive(true);
            unhideButton.onClick.AddListener(ShowButtons);
        }
    }

    private void ShowButtons() {
        // The first three clicks only count down from 3 to 0, and the fourth click shows both
        // buttons and disables the unhide Button component.
        if (clickRemained > 0) {
            clickRemained--;
            return;
        }
        createLobby.gameObject.SetActive(true);
        joinLobby.gameObject.SetActive(true);
        unhideButton.enabled = false;
    }
}
