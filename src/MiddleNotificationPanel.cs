using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice in the middle of the battle screen: a loading spinner with a text, a countdown number,
/// or a message in one of several looks (messageStyles, picked by index). Hiding hides the blocks
/// only, so components on the panel keep running.
/// </summary>
public class MiddleNotificationPanel : MonoBehaviour
{
    public enum PanelMode
    {
        Hidden,
        Loading,
        Countdown,
        Message
    }

    public GameObject loadingBlock;
    public Text loadingText;
    public GameObject countdownBlock;
    public Text countdownText;
    public GameObject messageBlock;
    public Text messageText;
    [Tooltip("One look of the message per display mode")]
    public GameObject[] messageStyles;

    [HideInInspector]
    public PanelMode panelMode = PanelMode.Hidden;

    public void ShowLoading(string text)
    {
        SetMode(PanelMode.Loading);
        loadingText.text = text;
    }

    public void ShowCountdown(int remainingTime)
    {
        SetMode(PanelMode.Countdown);
        countdownText.text = remainingTime.ToString();
    }

    public void ShowMessage(string text, int displayMode)
    {
        SetMode(PanelMode.Message);
        messageText.text = text;
        if (messageStyles != null)
        {
            for (int i = 0; i < messageStyles.Length; i++)
            {
                messageStyles[i].SetActive(i == displayMode);
            }
        }
    }

    public void Hide()
    {
        SetMode(PanelMode.Hidden);
    }

    void SetMode(PanelMode mode)
    {
        panelMode = mode;
        loadingBlock.SetActive(mode == PanelMode.Loading);
        countdownBlock.SetActive(mode == PanelMode.Countdown);
        messageBlock.SetActive(mode == PanelMode.Message);
    }
}
