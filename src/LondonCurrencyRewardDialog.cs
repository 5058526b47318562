/*
 * Announces a currency reward with a gem sound and, once closed, either chains into a level-up
 * dialog or reports that it closed. SetLevelResultManager must be called before the dialog closes,
 * since Closed reads LevelUp and MaxStamina from it. ClosedDialogEvent fires only at the end of
 * the whole chain: at once without a level up, otherwise when the level-up dialog closes.
 */
public class LondonCurrencyRewardDialog : LondonRibbonDialog
{
    private LevelResultManager levelResultManager;

	public delegate void CloseDialogHandler();
	public event CloseDialogHandler ClosedDialogEvent;
	
	public static LondonCurrencyRewardDialog Init(MainDialogsSet ds, string contentPrefab = "")
	{
        return Init<LondonCurrencyRewardDialog>(LondonRibbonDialog.layoutPrefabName, ds, "CurrencyRewardDialog");
	}

	public static LondonCurrencyRewardDialog Init(string contentPrefab = "")
	{
		return Init<LondonCurrencyRewardDialog>(LondonRibbonDialog.layoutPrefabName, "CurrencyRewardDialog");
	}

    public void SetLevelResultManager(LevelResultManager levelResultManager) {
        this.levelResultManager = levelResultManager;
    }

    public override void InitializeDialog() {
        base.InitializeDialog();
        // The sound plays when the dialog is initialised, not when it shows.
        Singleton<SoundManager>.Instance.PlayFx(SoundFx.GemEarn, 1f, 1f);
    }

    public override void Closed() {
        base.Closed();
        if (levelResultManager.LevelUp) {
            // The level-up dialog's close event is routed into OnCloseDialog, so subscribers wait
            // for it; its content shows the new maximum stamina as a number.
            LondonLevelUpDialog levelUpDialog = LondonLevelUpDialog.Init(string.Empty);
            levelUpDialog.Show();
            levelUpDialog.ClosedDialogEvent += OnCloseDialog;
            levelUpDialog.title.text = Util.GetWord("level_result_lvup_title", "Level Up!");
            levelUpDialog.content.text = levelResultManager.MaxStamina.ToString();
            levelUpDialog.info.text = Util.GetWord("level_up", "Max energy increased and energy refilled");
        } else {
            OnCloseDialog();
        }
    }

    private void OnCloseDialog() {
        if (ClosedDialogEvent != null) {
            ClosedDialogEvent();
        }
    }

	
}
