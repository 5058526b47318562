/*
 * Turns connection events from NetworkManager into UI. A lost connection or a fatal request error
 * shows one message dialog whose button calls Restart. A lost session restarts straight away.
 * Restart clears the session and loads the pre-game loader scene.
 */
using UnityEngine.Events;

/// <summary>
/// class to handle all UI pop up when something happens to the connection
/// </summary>
public class NetworkUIManager : Singleton<NetworkUIManager>
{
    /// <summary>
    /// Guards Init so the handlers are subscribed once, even if Init is called again.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Set when a dialog is shown and cleared only in Restart; while set, more connection or fatal
    /// errors show no dialog.
    /// </summary>
    private bool dialogOpening = false;

    /// <summary>
    /// Whether a connection-lost or server-error dialog of this manager is open.
    /// </summary>
    public bool DialogOpening { get { return dialogOpening; } }

    public void Init()
    {
        if (!initialized)
        {
            Singleton<NetworkManager>.Instance.OnConnectionLose += OnConnectionLose;
            Singleton<NetworkManager>.Instance.OnFatalError += OnFatalError;
            Singleton<NetworkManager>.Instance.OnRetryStarted += OnRetryStarted;
            Singleton<NetworkManager>.Instance.OnRetryEnded += OnRetryEnded;
            Singleton<NetworkManager>.Instance.OnSessionLost += OnSessionLost;

            initialized = true;
        }
    }

    private void OnConnectionLose(NetworkManager sender)
    {
        if (dialogOpening)
        {
            return;
        }
        
        SimpleMessageDialog.ShowDialog(string.Empty, Util.GetWord("connection_lost", "Connection Lost"), Restart);
        dialogOpening = true;
    }

    private void OnFatalError(NetworkManager sender, APIRequestClass request)
    {
        if (dialogOpening)
        {
            return;
        }

        string message = request.ErrorMessage;
        // The server error text is used as the localization key and, if no entry exists, it is
        // shown as it is.
        message = Util.GetWord(message, message);

        SimpleMessageDialog.ShowDialog(string.Empty, message, Restart);
        dialogOpening = true;
    }

    /// <summary>
    /// No dialog is shown here, and the session is reset even while a dialog is open.
    /// </summary>
    private void OnSessionLost(NetworkManager sender)
    {
        Restart();
    }

    #region unused functions
    private void OnRetryStarted(NetworkManager sender)
    {

    }

    private void OnRetryEnded(NetworkManager sender)
    {

    }
    #endregion

    public void Restart()
    {
        // The flag is cleared first so that errors after the restart can show a dialog again.
        dialogOpening = false;

        Singleton<DialogManager>.Instance.CloseAllDialogs();

        // New requests are blocked and the token is dropped before the scene switch, so nothing in
        // the old session's state is sent during the reload.
        Singleton<NetworkManager>.Instance.BlockNewRequest();
        UserService.Instance.ClearDictionaries();
        NetworkManager.SessionToken = null;
        SceneManager.Instance.SwitchScene(AppConfig.Scenes.ScenePreGameLoader, false);
    }
}
