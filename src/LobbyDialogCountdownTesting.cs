/*
 * Test driver that, on Start, puts the sibling LobbyDialogContent into host mode and runs an
 * endless per-frame countdown from 11 seconds. At each whole-second change it logs, switches to
 * prepare-to-play at 9, and below 7 sends the number to RunCountdown.
 */
using System.Collections;
using UnityEngine;

public class LobbyDialogCountdownTesting : MonoBehaviour {

    private LobbyDialogContent lobbyDialog;

    private float countDownNumber = 11;

    void Start() {

        lobbyDialog = GetComponent<LobbyDialogContent>();
        StartCoroutine(TestUpdateCountdown());

    }


    IEnumerator TestUpdateCountdown() {

        int previousNumber = Mathf.FloorToInt(countDownNumber);

        lobbyDialog.SetLobbyMode(LobbyDialogContent.LobbyMode.Host);

        while (true) {

            countDownNumber -= Time.deltaTime;
            yield return null;
            // Example: after a 0.02 s frame the value is 10.98, which floors to 10, so "count -
            // 11" is logged and 10 is stored.
            if (Mathf.FloorToInt(countDownNumber) != previousNumber) {
                Debug.LogError("count - " + previousNumber);
                previousNumber = Mathf.FloorToInt(countDownNumber);
                if (previousNumber == 9) {

                    lobbyDialog.SetLobbyMode(LobbyDialogContent.LobbyMode.PrepareToPlay);

                }

                if (previousNumber < 7) {
                    lobbyDialog.gameStartNowContainer.RunCountdown(previousNumber + string.Empty);
                }

            }

        }

    }

}
