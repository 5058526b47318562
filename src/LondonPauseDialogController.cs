/*
 * Pause controller that stops the game clock on Start and resumes it when resume or give-up closes
 * the dialog, skipping both when LobbyManager reports multiplayer enabled. Init must supply the
 * TimeStopController before Start, and SetDialog must supply the dialog before either button is
 * pressed.
 */
using UnityEngine;

public class LondonPauseDialogController : MonoBehaviour
{
    public delegate void OnGiveUpHandler(LondonPauseDialogController sender);
    public OnGiveUpHandler OnGiveUp;

    private TimeStopController timeController;
    private LondonPauseDialog dialog;

    void Start()
    {
        if (LobbyManager.Instance == null || !LobbyManager.Instance.IsMultiplayerEnable())
        {
            this.timeController.Pause();
        }
    }

    public void SetDialog(LondonPauseDialog dialog)
    {
        this.dialog = dialog;
    }

    public void Init(TimeStopController timeController, OnGiveUpHandler OnGiveUp)
    {
        this.timeController = timeController;
        this.OnGiveUp = OnGiveUp;
    }

    public void OnGiveUpButton()
    {
        // The give-up callback is deferred until the dialog is destroyed and cleared after it
        // fires, so it runs at most once.
        this.dialog.SetOnDestroyAction(() =>
        {
            if (this.OnGiveUp != null)
            {
                this.OnGiveUp(this);
                this.OnGiveUp = null;
            }
        });

        CloseDialog();
    }

    public void OnResumeButton()
    {
        CloseDialog();
    }

    private void CloseDialog()
    {
        // Uses the same multiplayer condition as Start, so Pause and Resume stay paired.
        if (LobbyManager.Instance == null || !LobbyManager.Instance.IsMultiplayerEnable())
        {
            this.timeController.Resume();
        }
        this.dialog.Back();
    }
}
