using System;

/// <summary>
/// Events of one dialog; the dialog raises DialogReadyEvent once its data is on screen. A handler
/// added while the data is on screen (a tutorial that starts after the dialog showed) hears it
/// at once.
/// </summary>
public class DialogEvents
{
    EventHandler dialogReady;
    bool dataLoaded;

    readonly InfinityDialogAbstractClass dialog;

    public DialogEvents(InfinityDialogAbstractClass dialog)
    {
        this.dialog = dialog;
    }

    public event EventHandler DialogReadyEvent
    {
        add
        {
            dialogReady += value;
            if (dataLoaded && value != null)
            {
                value(dialog, EventArgs.Empty);
            }
        }
        remove
        {
            dialogReady -= value;
        }
    }

    public void RaiseDataLoadedEvent()
    {
        dataLoaded = true;
        if (dialogReady != null)
        {
            dialogReady(dialog, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The dialog has left the screen; its data counts as loaded again when it raises the event.
    /// </summary>
    public void DataHidden()
    {
        dataLoaded = false;
    }
}
