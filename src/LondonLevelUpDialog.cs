/*
 * Level-up notice on the ribbon layout that always uses the DarkLevelUpDialog content, whatever
 * contentPrefab is passed. It plays the stamina-full sound, offers one OK button that goes back,
 * and raises ClosedDialogEvent after the base close has run.
 */
using UnityEngine.UI;

public class LondonLevelUpDialog : LondonRibbonDialog
{
    public Text info;

    public delegate void CloseDialogHandler();
    public event CloseDialogHandler ClosedDialogEvent;

    public static LondonLevelUpDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonLevelUpDialog>(LondonRibbonDialog.layoutPrefabName, ds, "DarkLevelUpDialog");
    }

    public static LondonLevelUpDialog Init(string contentPrefab = "")
    {
        return Init<LondonLevelUpDialog>(LondonRibbonDialog.layoutPrefabName, "DarkLevelUpDialog");
    }

    public override void InitializeDialog()
    {
        Singleton<SoundManager>.Instance.PlayFx(SoundFx.StaminaFull);
        base.InitializeDialog();
        SetButton(this.yesButton, Back, Util.GetWord("text_button_ok", string.Empty));
    }

    public override void Closed()
    {
        base.Closed();
        // The null check skips raising the event when nothing is subscribed.
        if (ClosedDialogEvent != null)
            ClosedDialogEvent();
    }
}
