using System;

/// <summary>
/// Events of one dialog; the dialog raises DialogReadyEvent once its data is on screen.
/// </summary>
public class DialogEvents
{
    public event EventHandler DialogReadyEvent;

    readonly InfinityDialogAbstractClass dialog;

    public DialogEvents(InfinityDialogAbstractClass dialog)
    {
        this.dialog = dialog;
    }

    public void RaiseDataLoadedEvent()
    {
        if (DialogReadyEvent != null)
        {
            DialogReadyEvent(dialog, EventArgs.Empty);
        }
    }
}
