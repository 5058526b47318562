/*
 * A ribbon frame dialog with neither a header nor a yes/cancel/no button container, on the same
 * layout. InitializeDialog sets both flags before calling the frame dialog's InitializeDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonRibbonEmptyFrameDialog : LondonRibbonFrameDialog
{
    public static LondonRibbonEmptyFrameDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonRibbonEmptyFrameDialog>(layoutPrefabName, ds, contentPrefab);
    }

    public static LondonRibbonEmptyFrameDialog Init(string contentPrefab = "")
    {
        return Init<LondonRibbonEmptyFrameDialog>(layoutPrefabName, contentPrefab);
    }

    public override void InitializeDialog()
    {
        // Both flags are set before base.InitializeDialog so they are already in place when base
        // initialization runs.
        disableYCNButtonsContainer = true;
        disableHeader = true;

        base.InitializeDialog();
    }
}
