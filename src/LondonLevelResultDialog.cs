/*
 * Shared base for level-result dialogs. It strips the dialog down to its yes and no buttons and
 * places no first with a blue sprite. It also keeps the gameplay controller and backend that
 * subclasses supply for quitting the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonLevelResultDialog : InfinityBaseDialogClass
{
    public Text textInfo;

    protected GameplayBackend gameplayBackend;
    protected GameplayUIController gameplayUIController;

    bool isGoToWorldMap;

    public override void InitializeDialog()
    {
        base.InitializeDialog();

        this.cancelButton.gameObject.SetActive(false);
        this.questionButton.gameObject.SetActive(false);
        this.backButton.gameObject.SetActive(false);
        this.closeButton.gameObject.SetActive(false);

        // Background taps are disabled so the player must answer with a button.
        this.dialogSet.dialogsBackground.interactable = false;

    }

    protected override void Showing()
    {
        base.Showing();
        this.MakeButtonFirst(this.noButton);
        SetSprite(this.noButton.gameObject, "button_blue");
    }

    protected void GoToMap()
    {
        this.yesButton.interactable = false;
        this.noButton.interactable = false;

        Time.timeScale = 1;
        this.isGoToWorldMap = true;
    }

    protected void GameOver()
    {
        this.gameplayUIController.gameplayManager.QuitGame();
    }

    /// <summary>
    /// After GoToMap sets the flag, each frame waits until the backend reports its API call
    /// finished, then quits the game.
    /// </summary>
    void Update()
    {
        if (!this.isGoToWorldMap)
            return;

        if (!this.gameplayBackend.IsAPIFinished)
            return;

        this.gameplayUIController.gameplayManager.QuitGame();

    }
}
