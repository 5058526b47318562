/*
 * Shows a yes/no confirmation dialog. Subclasses open it through ShowForResult, which builds the
 * dialog from the shared ribbon layout and a content prefab, links an optional controller, stores
 * the caller's result callback and shows the dialog. When yes or no is pressed, RaiseResult passes
 * the answer to any OnConfirmResult subscribers, such as a controller subscribed in SetDialog.
 * With no subscribers, it closes the dialog itself and reports the answer straight to the stored
 * callback. Start turns the dialogs background off for interaction, and Closed turns it back on.
 */
using UnityEngine;

public abstract class LondonBaseConfirmDialog : LondonRibbonEmptyFrameDialog
{
    public delegate void OnConfirmResultHandler(LondonBaseConfirmDialog sender, bool confirmed);

    #region Private Properties

    private OnConfirmResultHandler resultHandler;

    #endregion

    #region Editor only properties

    [Header("Confirm Dialog")]
    public LondonBaseConfirmDialogController controller;

    #endregion

    #region Public Properties

    public event OnConfirmResultHandler OnConfirmResult;

    #endregion

    #region Public Methods

    /// <summary>
    /// layoutPrefabName is the static field inherited from LondonRibbonDialog, so every confirm
    /// dialog uses the "LondonDarkRibbonDialog" layout. A null ds picks the Init overload that
    /// takes no dialog set.
    /// </summary>
    protected static Dialog ShowForResult<Dialog>(MainDialogsSet ds, string contentPrefabName, OnConfirmResultHandler resultHandler)
        where Dialog : LondonBaseConfirmDialog
    {
        Dialog dialog = null;

        if (ds != null)
        {
            dialog = Init<Dialog>(layoutPrefabName, ds, contentPrefabName);
        }
        else
        {
            dialog = Init<Dialog>(layoutPrefabName, contentPrefabName);
        }

        // SetDialog is what subscribes the controller to OnConfirmResult. Without a controller,
        // RaiseResult falls back to closing the dialog and reporting the result itself.
        if (dialog.controller != null)
        {
            dialog.controller.SetDialog(dialog);
        }

        // The callback is kept per instance and read only by ReportResult.
        dialog.resultHandler = resultHandler;
        dialog.Show();

        return dialog;
    }

    #endregion

    #region Properties

    protected virtual string TitleText
    {
        get
        {
            return string.Empty;
        }
    }

    #endregion

    #region Start && Events

    protected virtual void Start()
    {
        headerWrapper.SetActive(true);
        buttonsContainer.SetActive(true);

        yesButtonText.text = Util.GetWord("text_button_yes", string.Empty);
        noButtonText.text = Util.GetWord("text_button_no", string.Empty);
		title.text = TitleText;

        SetButton(yesButton, OnYesButton);
        SetButton(noButton, OnNoButton);

        // The background stays non-interactable for as long as this dialog is open; Closed sets it
        // back to true.
        dialogSet.dialogsBackground.interactable = false;
    }

    private void OnYesButton()
    {
        RaiseResult(true);
    }

    private void OnNoButton()
    {
        RaiseResult(false);
    }

    #endregion

    #region Private Methods

    private void RaiseResult(bool confirmed)
    {
		// When there are subscribers, closing and reporting are left to them; the base controller
		// calls Back and then ReportResult.
		if (OnConfirmResult != null)
        {
            OnConfirmResult(this, confirmed);
        }
        else
        {
            // Back runs before ReportResult, so the dialog is already closing when the caller's
            // callback runs.
            Back();
            ReportResult(confirmed);
        }
    }

    public override void Closed()
    {
        base.Closed();

        dialogSet.dialogsBackground.interactable = true;
    }

    /// <summary>
    /// Reports the result of a dialog execution.
    /// Usually it will be used by the controller
    /// </summary>
    /// <param name="confirmed">If set to <c>true</c> confirmed.</param>
    public void ReportResult(bool confirmed)
    {
        // With a null callback the answer is dropped without error.
        if (resultHandler != null)
        {
            resultHandler(this, confirmed);
        }
    }

    #endregion

    #region MV-C Methods

    /// <summary>
    /// An empty hook: SetDialog copies it into the controller's OnPropertyChanged delegate, so a
    /// subclass overrides it to react when the controller calls RaisePropertyChanged.
    /// </summary>
    public virtual void OnPropertyChanged(LondonBaseConfirmDialogController sender)
    {

    }

    #endregion
}
