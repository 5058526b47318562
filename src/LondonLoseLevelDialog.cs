/// <summary>
/// Lose screen for a failed level, built from the simple dialog layout with LevelResultDialog
/// content. PrepareLoseDialog stores the gameplay controller and backend, then chooses a layout.
/// With canContinue, the text shows the continue price, yes calls Continue, and no hides this
/// dialog before opening LondonLoseItemConfirmDialog with the same controller and backend. Without
/// it, only yes is wired, labelled continue, and it quits the game. Continue disables both buttons.
/// It then asks the controller to offer gems when hard currency is below the price, and otherwise
/// closes all dialogs and asks the backend to continue.
/// </summary>
public class LondonLoseLevelDialog : LondonLevelResultDialog
{
    public static LondonLoseLevelDialog Init(MainDialogsSet ds)
    {
        LondonLoseLevelDialog newDialog = Init<LondonLoseLevelDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, "LevelResultDialog");

        return newDialog;
    }

    public void PrepareLoseDialog(GameplayUIController setGameplayUIController, GameplayBackend setGameplayBackend, bool canContinue)
    {
        this.gameplayUIController = setGameplayUIController;
        this.gameplayBackend = setGameplayBackend;
        this.title.text = Util.GetWord("leve_result_lose_title");

        if (canContinue)
        {
            this.textInfo.text = string.Format(Util.GetWord("level_result_pay_to_continue"), GameConfig.Instance.ContinuePrice);
            this.yesButtonText.text = Util.GetWord("text_button_yes");
            this.noButtonText.text = Util.GetWord("text_button_no");
            this.yesButton.onClick.AddListener(delegate () { Continue(); });
            this.noButton.onClick.AddListener(delegate () { ShowLoseItemConfirm(); });           
        }
        else
        {
            this.textInfo.text = Util.GetWord("level_result_its_over");
            this.yesButtonText.text = Util.GetWord("text_button_continue");
            this.yesButton.onClick.AddListener(delegate() { GameOver(); });          
        }
    }

    void ShowLoseItemConfirm()
    {
        this.Hide(delegate ()
        {
            LondonLoseItemConfirmDialog newDialog = LondonLoseItemConfirmDialog.Init(this.dialogSet);
            newDialog.PrepareConfirmationDialog(this.gameplayUIController, this.gameplayBackend);
            newDialog.Show();
        });
    }

    void Continue()
    {
        this.yesButton.interactable = false;
        this.noButton.interactable = false;

        if (BaseUserService.GetHardCurrency() < GameConfig.Instance.ContinuePrice)
        {
            this.gameplayUIController.ShowBuyMoreGem(GameConfig.Instance.ContinuePrice);
            return;
        }
        else
        {
            this.CloseAllDialogs();            
            this.gameplayBackend.CallAPIContinue(true);
        }
    }
}
