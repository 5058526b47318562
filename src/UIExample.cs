/*
 * Example component whose button handlers open many game dialogs and drive a co-op notification
 * banner. Start edits and duplicates scene objects found by name, so Text123, ExampleButton and
 * maincanvas must exist in the scene. The notification controller is created under middleBlock on
 * first use and then reused. OpenALotDialogs chains dialogs without end: each Yes press hides the
 * current dialog and opens the next one in the same dialog set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExample : MonoBehaviour
{
    public CoopGameplayNotificationController notificationController;
    public GameObject middleBlock;
    private int currentRemaining = 5;
    // Start is called before the first frame update
    void Start()
    {
        GameObject.Find("Text123").GetComponent<Text>().text = "hello \n world!";
        // Clones ExampleButton so the original stays in place.
        GameObject dupObj = Object.Instantiate(GameObject.Find("ExampleButton")).gameObject;
        // Assigning transform.parent keeps world scale, which is why localScale is reset on the
        // next line.
        dupObj.transform.parent = GameObject.Find("maincanvas").gameObject.transform;
        dupObj.transform.localScale = new Vector3(1f, 1, 1);
        Object.Destroy(dupObj.GetComponent<Button>());
        dupObj.AddComponent<Button>();
    }
    void update()
    {
        GameObject.Find("ExampleButton").GetComponent<Button>().onClick.RemoveAllListeners();
    }
    public void OpenDialogSettings()
    {
        LondonDialogSettings dialog = LondonDialogSettings.Init();
        dialog.Show();
    }
    /// <summary>
    /// Passes on the given dialog's set so every chained dialog shares it; a null dialog starts
    /// with a null set.
    /// </summary>
    public void OpenALotDialogs(InfinityBaseDialogClass dialog = null)
    {
        MainDialogsSet dialogSet = null;
        if (dialog != null)
        {
            dialogSet = dialog.dialogSet;
        }
        InfinityYesDialog dialog1 = InfinityYesDialog.Init(dialogSet);
        dialog1.Show();
        dialog1.content.text = "Dialog " + Random.Range(0, 100);
        // Opens the next dialog only after the hide completes, passing this dialog on as the
        // source of the set.
        dialog1.SetButton(dialog1.yesButton, () => { dialog1.Hide(() => { OpenALotDialogs(dialog1); }); }, string.Empty);
    }

    public void OpenExampleDialog()
    {
    }
    public void Leaderboard()
    {
        LondonLeaderboardTabDialog dialog = LondonLeaderboardTabDialog.Init();
        dialog.Show();
        dialog.SetInitialTab(0);
    }
    public void OpenFacebook()
    {
        LondonFacebookFriendsTabDialog dialog = LondonFacebookFriendsTabDialog.Init();
        dialog.Show();
        dialog.SetInitialTab(0);
    }
    public void OpenFrameDialog()
    {
        LondonRibbonFrameDialog dialog = LondonRibbonFrameDialog.Init(string.Empty);
        dialog.Show();
    }
    public void OpenCurrency()
    {
        LondonCurrencyRewardDialog dialog = LondonCurrencyRewardDialog.Init(string.Empty);
        dialog.Show();
        dialog.content.text = "123";
    }
    public void OpenSettingsDialog()
    {
        LondonDialogSettings dialog = LondonDialogSettings.Init();
        dialog.Show();
    }
    public void ChangeName()
    {
        LondonChangeNameDialog dialog = LondonChangeNameDialog.Init(string.Empty);
        dialog.Show();
    }
    public void OpenCompleteLevel()
    {
        LevelCompletedManager.Instance.Init();
    }
    public void OpenGameOver()
    {
        LondonGameOverDialog dialog = LondonGameOverDialog.Init();
        dialog.Show();
    }

    /// <summary>
    /// Creates the controller under middleBlock once, then returns the cached instance.
    /// </summary>
    private CoopGameplayNotificationController GetNotificationController()
    {
        if (notificationController == null)
        {
            notificationController = CoopGameplayNotificationController.Init(middleBlock.transform);
        }
        return notificationController;
    }

    /// <summary>
    /// Shows the current count, then steps down. Successive calls show 5, 4, 3, 2, 1; after 1 is
    /// shown the counter reaches 0 and is reset to 5.
    /// </summary>
    public void RunCountDown()
    {
        GetNotificationController().ShowCountdown(currentRemaining);
        currentRemaining--;
        if (currentRemaining == 0)
        {
            currentRemaining = 5;
        }
    }
    public void RunLoader()
    {
        GetNotificationController().ShowWaitingForPlayer();
    }
    public void HideNotification()
    {
        GetNotificationController().Hide();
    }
    public void ShowYourTurn()
    {
        GetNotificationController().ShowYourTurn();
    }
}
