/*
 * A ribbon dialog with only the yes button, because InitializeDialog disables the no and cancel
 * buttons before base initialization. The stamina dialog uses it for both its success and failure
 * messages.
 */
using UnityEngine;

public class LondonRibbonYesDialog : LondonRibbonDialog
{
    public static LondonRibbonYesDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonRibbonYesDialog>(layoutPrefabName, ds, contentPrefab);
    }

    public static LondonRibbonYesDialog Init(string contentPrefab = "")
    {
        return Init<LondonRibbonYesDialog>(layoutPrefabName, contentPrefab);
    }

    public override void InitializeDialog()
    {
        disableNButton = true;
        disableCButton = true;

        base.InitializeDialog();
    }
}
