/*
 * Adds tutorial zones, a blocker and a hidden skip button to the dialog set. Outside production,
 * while "finish_tutorial" is unfinished, an invisible skip button is laid on top. The button
 * reveals itself after repeated clicks, and one more click then skips the whole tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialogSet : MainDialogsSet
{


    [Header("Tutorial elements")]
    public TutorialZones tutorialZones;
    public TutorialBlocker tutorialBlocker;
    public Button skipTutorialButton;

    /// <summary>
    /// Counts down the clicks before the button is revealed; with 5, clicks one to five decrement
    /// it to 0, click six reveals it, and click seven skips.
    /// </summary>
    int remainedClicksToShowButton = 5;

    void Start()
    {
        if (!AppConfig.IsProduction && !ApiHandleService<TutorialService>.Instance.IsLessonFinished("finish_tutorial"))
        {
            var colors = skipTutorialButton.colors;
            // Only the normal tint is made transparent; the highlighted and pressed tints are left
            // unchanged.
            colors.normalColor = new Color(1f, 1f, 1f, 0f);
            skipTutorialButton.colors = colors;
            skipTutorialButton.gameObject.SetActive(true);

            skipTutorialButton.onClick.AddListener(() =>
            {
                ShowSkipTutorialButton();
            });
            // Moved last so it draws and receives clicks above its siblings.
            skipTutorialButton.GetComponent<RectTransform>().SetAsLastSibling();
        }

    }

    void ShowSkipTutorialButton()
    {
        if (remainedClicksToShowButton > 0)
        {
            remainedClicksToShowButton--;
        }
        else
        {

            var colors = skipTutorialButton.colors;
            colors.normalColor = new Color(1f, 1f, 1f, 1f);
            skipTutorialButton.colors = colors;
            // The old listener is removed so later clicks skip instead of counting down.
            skipTutorialButton.onClick.RemoveAllListeners();
            skipTutorialButton.onClick.AddListener(SkipTutorial);
        }
    }

    void SkipTutorial()
    {
        ApiHandleService<TutorialService>.Instance.SkipWholeTutorial();
        Singleton<InGameNotificationManager>.Instance.ShowMessage("Tutorial skipped!", InGameNotificationManager.MessageColor.White);
    }
}
