/// <summary>
/// A loader dialog created from a prefab name and shown while work runs; once initialized, it stops
/// the shared dialog background from taking clicks.
/// </summary>
public class InfinityBaseLoaderModal : InfinityBaseDialogClass
{
    /// <summary>
    /// Show loader
    /// </summary>
    /// <param name="prefab">Prefab name</param>
    /// <returns>Initialized dialog</returns>
    public static InfinityBaseLoaderModal Init(string prefab)
    {
        return Init<InfinityBaseLoaderModal>(prefab, string.Empty);
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();
        dialogSet.dialogsBackground.interactable = false;
    }
}
