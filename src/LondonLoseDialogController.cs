/*
 * Handles the revive dialog's answer. Confirming checks hard currency against the continue price:
 * too little opens the gem shop, and enough calls the continue API, which reports confirmed only
 * on success. Declining hides this dialog and opens a give-up confirmation; confirming that
 * reports not-confirmed and closes all dialogs. isBusy blocks further input while a path is in
 * flight and is cleared after a failed API call or a declined give-up.
 */
using UnityEngine;

public class LondonLoseDialogController : LondonBaseConfirmDialogController
{
    protected GameplayBackend backend;
    protected GameplayUIController uiController;

    private bool isBusy;

    public int Price
    {
        get
        {
            return GameConfig.Instance.ContinuePrice;
        }
    }

    public void Init(GameplayBackend backend, GameplayUIController uiController)
    {
        this.backend = backend;
        this.uiController = uiController;
    }

    protected override void OnConfirmResult(LondonBaseConfirmDialog sender, bool confirmed)
    {
        if (this.isBusy)
        {
            return;
        }

        this.isBusy = true;
        if (confirmed)
        {
            ProcessPayToContinue();
        }
        else
        {
            ShowGiveUpConfirmation();
        }
    }

    private void ProcessPayToContinue()
    {
        // For example, 40 gems against a price of 50 opens the shop, and isBusy stays set on that
        // path.
        if (BaseUserService.GetHardCurrency() < GameConfig.Instance.ContinuePrice)
        {
            uiController.ShowBuyMoreGem(GameConfig.Instance.ContinuePrice);
        }
        else
        {
            backend.CallAPIContinue(true, this.PayToContinueDone);
        }
    }

    private void PayToContinueDone(GameplayBackend sender, bool isSuccess)
    {
        if (isSuccess)
        {
            base.OnConfirmResult(dialog, true);
        }
        else
        {
            // A failed continue call re-enables input and leaves the dialog open.
            this.isBusy = false;
        }
    }

    private void ShowGiveUpConfirmation()
    {
        this.dialog.Hide(string.Empty);
        // The give-up dialog opens in the same dialog set after this one is hidden.
        LondonGiveUpDialog.ShowForResult(this.dialog.dialogSet, this.OnGiveUpConfirmResult);
    }

    private void OnGiveUpConfirmResult(LondonBaseConfirmDialog sender, bool confirmed)
    {
        if (confirmed)
        {
            base.OnConfirmResult(this.dialog, false);
            this.dialog.CloseAllDialogs();
        }
        else
        {
            this.isBusy = false;
        }
    }
}
