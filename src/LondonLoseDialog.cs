/*
 * Revive dialog shown after losing: a localized title and the continue price read from its
 * controller, opened from the DarkLoseDialog prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonLoseDialog : LondonBaseConfirmDialog
{
    [Header("Lose Dialog")]
    public Text priceLabel;

    protected override string TitleText
    {
        get
        {
            return Util.GetWord("gameplay_revive_title", "Revive and continue?");
        }
    }

    public LondonLoseDialogController Controller
    {
        get
        {
            return this.controller as LondonLoseDialogController;
        }
    }

    public new static LondonLoseDialog ShowForResult(MainDialogsSet ds, LondonBaseConfirmDialog.OnConfirmResultHandler resultHandler)
    {
        return LondonBaseConfirmDialog.ShowForResult<LondonLoseDialog>(ds, "DarkLoseDialog", resultHandler);
    }

    protected override void Start()
    {
        base.Start();
        // The price is read once at Start, from GameConfig's ContinuePrice through the controller,
        // so the controller must already be attached.
        priceLabel.text = Controller.Price.ToString();
    }
}
