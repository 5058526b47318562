/// <summary>
/// Dialog frame whose content brings its own buttons: the yes/no/cancel row is left out.
/// </summary>
public class InfinityFrameDialog : InfinityBaseDialogClass
{
    const string loaderPrefabName = "LondonLoader";

    public override void InitializeDialog()
    {
        disableYCNButtonsContainer = true;

        base.InitializeDialog();
    }

    /// <summary>
    /// Opens the default loader.
    /// </summary>
    public void OpenLoadingDialog()
    {
        OpenLoadingDialog(loaderPrefabName);
    }
}
