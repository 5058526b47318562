/*
 * A ribbon dialog variant that sets disableYCNButtonsContainer before base initialization, which
 * leaves a content frame without the yes/cancel/no button container. Its Init overloads reuse the
 * ribbon layout prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonRibbonFrameDialog : LondonRibbonDialog
{
    public static LondonRibbonFrameDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonRibbonFrameDialog>(layoutPrefabName, ds, contentPrefab);
    }

    public static LondonRibbonFrameDialog Init(string contentPrefab = "")
    {
        return Init<LondonRibbonFrameDialog>(layoutPrefabName, contentPrefab);
    }

    public override void InitializeDialog()
    {
        disableYCNButtonsContainer = true;

        base.InitializeDialog();
    }
}
