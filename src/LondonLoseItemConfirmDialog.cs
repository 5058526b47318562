/// <summary>
/// Confirmation step reached when the player declines to pay for continuing. Init loads the simple
/// dialog layout with LevelResultDialog content. PrepareConfirmationDialog stores the gameplay
/// controller and backend on the base class, fills the localized texts, and wires yes to GameOver,
/// which quits the game, and no to Back. Handlers are added rather than replaced, so each call adds
/// another pair.
/// </summary>
public class LondonLoseItemConfirmDialog : LondonLevelResultDialog
{
    public static LondonLoseItemConfirmDialog Init(MainDialogsSet ds)
    {
        LondonLoseItemConfirmDialog newDialog = Init<LondonLoseItemConfirmDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, "LevelResultDialog");

        return newDialog;
    }

    public void PrepareConfirmationDialog(GameplayUIController setGameplayUIController, GameplayBackend setGameplayBackend)
    {
        this.gameplayUIController = setGameplayUIController;
        this.gameplayBackend = setGameplayBackend;

        this.title.text = Util.GetWord("level_result_are_you_sure");
        this.textInfo.text = Util.GetWord("level_result_lost_all_item");
        this.yesButtonText.text = Util.GetWord("text_button_yes");
        this.noButtonText.text = Util.GetWord("text_button_no");
        this.yesButton.onClick.AddListener(delegate () { GameOver(); });
        this.noButton.onClick.AddListener(delegate () { Back(); });              	
    }
}
