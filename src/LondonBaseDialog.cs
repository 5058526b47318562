/*
 * Builds a plain dialog from the "LondonSimpleDialog" layout, with or without a dialog set.
 * ShowLoader creates and shows a loader modal and keeps the most recent one in loader.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.UI;

public class LondonBaseDialog : InfinityBaseDialogClass
{
    private LondonLoaderModal loader;

    public static string baseDialogLayoutPrefabName = "LondonSimpleDialog";

    public static LondonBaseDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonBaseDialog>(baseDialogLayoutPrefabName, ds, contentPrefab);
    }

    public static LondonBaseDialog Init(string contentPrefab = "")
    {
        return Init<LondonBaseDialog>(baseDialogLayoutPrefabName, contentPrefab);
    }

    public LondonLoaderModal ShowLoader()
    {
        // Each call overwrites the stored reference with the new loader.
        loader = LondonLoaderModal.Init();
        loader.Show();
        return loader;
    }
}
