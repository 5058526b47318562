/*
 * Pause dialog built from the ribbon layout prefab. Init links its controller back to the dialog,
 * and while the dialog is open the shared dialogs background is non-interactable; Closed restores
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonPauseDialog : LondonRibbonEmptyFrameDialog
{
    [Header("Pause Dialog")]
    public LondonPauseDialogController controller;

    new public static LondonPauseDialog Init(MainDialogsSet ds)
    {
        LondonPauseDialog dialog = InfinityDialogAbstractClass.Init<LondonPauseDialog>(LondonRibbonDialog.layoutPrefabName, ds, "DarkPauseDialog");
        dialog.controller.SetDialog(dialog);
        return dialog;
    }

    void Start()
    {
        this.dialogSet.dialogsBackground.interactable = false;
    }

    public override void Closed()
    {
        base.Closed();
        this.dialogSet.dialogsBackground.interactable = true;
    }
}
