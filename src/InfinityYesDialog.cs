/// <summary>
/// Message dialog with the yes button only.
/// </summary>
public class InfinityYesDialog : InfinityBaseDialogClass
{
    public static InfinityYesDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<InfinityYesDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, contentPrefab);
    }

    public override void InitializeDialog()
    {
        disableNButton = true;
        disableCButton = true;

        base.InitializeDialog();
    }
}
