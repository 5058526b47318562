/*
 * Pauses or resumes the pre-fight countdown. When the toggle is off, a click saves the countdown,
 * sets it to -2 and stops the controller's coroutines. When it is on, a click restores the saved
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestDisableCountdownForFighting : MonoBehaviour
{
    public Toggle toggle;
    float initRemainedSecondsToFight;

    public TestDisableCountdownForFighting()
    {
    }

    public void OnClickButton()
    {
        if (toggle.isOn)
        {
            LobbyManager.Instance.gameplayController.readyToFightCountdown = initRemainedSecondsToFight;
        }
        else
        {
            initRemainedSecondsToFight = LobbyManager.Instance.gameplayController.readyToFightCountdown;
            LobbyManager.Instance.gameplayController.readyToFightCountdown = -2;
            LobbyManager.Instance.gameplayController.StopAllCoroutines();
        }

        // Flipping the toggle here makes each click alternate.
        toggle.isOn = !toggle.isOn;
    }
}
