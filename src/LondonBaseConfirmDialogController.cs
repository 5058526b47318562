/*
 * Links a confirm dialog to its content logic. SetDialog accepts only the first dialog, subscribes
 * to its confirm result and routes RaisePropertyChanged to the dialog's OnPropertyChanged. By
 * default a result first closes the dialog and then reports the answer to the caller's callback,
 * and OnDestroy unsubscribes.
 */
using UnityEngine;

public class LondonBaseConfirmDialogController : MonoBehaviour
{
    #region MV-C

    public delegate void OnPropertyChangedHandler(LondonBaseConfirmDialogController sender);

    public OnPropertyChangedHandler OnPropertyChanged;
    protected LondonBaseConfirmDialog dialog;

    public void SetDialog(LondonBaseConfirmDialog dialog)
    {
        // Once a dialog is set, later calls do nothing, so a second SetDialog cannot subscribe
        // twice.
        if (this.dialog == null)
        {
            this.dialog = dialog;
            this.dialog.OnConfirmResult += OnConfirmResult;
            // Plain assignment replaces any handler that was set before.
            this.OnPropertyChanged = this.dialog.OnPropertyChanged;
        }
    }

    void OnDestroy()
    {
        if (dialog != null)
        {
            dialog.OnConfirmResult -= OnConfirmResult;
        }
    }

    #endregion

    #region Callbacks

    protected virtual void OnConfirmResult(LondonBaseConfirmDialog sender, bool confirmed)
    {
        CloseDialog();

        dialog.ReportResult(confirmed);
    }

    protected void CloseDialog()
    {
        dialog.Back();
    }

    #endregion

    #region Notifications

    protected void RaisePropertyChanged()
    {
        if (OnPropertyChanged != null)
        {
            OnPropertyChanged(this);
        }
    }

    #endregion
}
