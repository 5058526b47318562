using UnityEngine;

/// <summary>
/// Drives one page's tutorial: fetches its lesson by key, waits for the UI to be ready, blocks the
/// screen, then shows lessons through the shared LessonManager.
/// </summary>
public class SingleTutorialController : BaseTutorialController {


    /// <summary>
    /// Represents all user ui interaction
    /// </summary>
    public ITutorialUIComponent lessonObject;

    /// <summary>
    /// use this key to find lesson from the current page, For example if current lesson at missionmap is "click_mission_btn", singlelessonkey will be this vakue
    /// </summary>
    string singleLessonKey;
    /// <summary>
    /// scenario of the appearance interface elements
    /// </summary>
    BaseLesson currentLesson;
    /// <summary>
    /// control the appearance interface elements at single page
    /// </summary>
    protected LessonManager lessonManager;

    public void SetSingleLessonKey(string singleLessonKey)
    {
        this.singleLessonKey = singleLessonKey;
    }

    /// <summary>
    /// Raised when displaying an interface element
    /// </summary>
    protected virtual void OnShowLesson()
    {

        if (currentLesson != null)
        {
            // The lesson is fetched again because OnFinishLesson may have moved on to a different
            // lesson.
            currentLesson = ApiHandleService<TutorialService>.Instance.GetCurrentLesson(singleLessonKey);
            if (currentLesson.lessonType == BaseLesson.LessonType.uiInteraction)
            {
                GameObject tutorial = lessonObject.GetTutorialButton(singleLessonKey);
                // A missing button skips the whole tutorial and disables this controller instead
                // of leaving the screen blocked with nothing to press.
                if (CheckIfLessonButtonIsExist(tutorial))
                {
                    lessonManager.PlaceActionButton(tutorial);  
                }
            }
        }
    }


    public TutorialUIComponent CreateLessonObject(GameObject tutorialButton)
    {
        TutorialUIComponent tutorialObject = new TutorialUIComponent(tutorialButton);
        lessonObject = tutorialObject;
        return tutorialObject;
    }

    public TutorialUIComponent CreateLessonObject()
    {
        TutorialUIComponent tutorialObject = new TutorialUIComponent();
        lessonObject = tutorialObject;
        return tutorialObject;
    }


    /// <summary>
    /// Save tutorial results, also reset and query the scenario for the next element from tutorialService
    /// Gets called after the finish interface element
    /// </summary>
    protected virtual void OnFinishLesson()
    {
        // Saves the finished lesson, then asks for the next one under the same key; currentLesson
        // can become null, which stops OnShowLesson.
        ApiHandleService<TutorialService>.Instance.FinishLessons(currentLesson);
        currentLesson = ApiHandleService<TutorialService>.Instance.GetCurrentLesson(singleLessonKey);
    }

    protected bool CheckIfLessonButtonIsExist(GameObject lessonButton)
    {
        if (lessonButton == null)
        {
            ConsoleLog.LogError("[tutorial] Cannot get active tutorial button at tutorial " + singleLessonKey + ". Tutorial will skipped.");
            ApiHandleService<TutorialService>.Instance.SkipWholeTutorial();
            this.enabled = false;
        }
        return !(lessonButton == null);
    }

    protected override void Init()
    {
        base.Init();
        int tutorialPriority = GetTutorialOrder();
        // With no pending lesson the controller is disabled and the screen is never blocked.
        currentLesson = ApiHandleService<TutorialService>.Instance.GetCurrentLesson(singleLessonKey, tutorialPriority);
        if (currentLesson != null)
        {
            lessonManager = ApiHandleService<TutorialService>.Instance.GetLessonManager(singleLessonKey);

            SetTimeout(currentLesson.startDelay);
            if (lessonObject != null)
                lessonObject.OnReadyForTutorial += UseTimer;
            else
            {
                ConsoleLog.LogError("[tutorial] tutorialObject is NULL at " + singleLessonKey + " tutorial. Did you forget to set tutorialObject when Added Component?");
            }
            ApiHandleService<TutorialService>.Instance.BlockScreen();
        }
        else
        {
            this.enabled = false;
        }
    }

    protected override void ShowTutorialLesson()
    {
        base.ShowTutorialLesson();
        lessonManager.Show(OnShowLesson, OnFinishLesson);
    }


    /// <summary>
    /// -1 is the default priority passed to GetCurrentLesson; subclasses override it to order
    /// tutorials.
    /// </summary>
    public virtual int GetTutorialOrder()
    {
        return -1;
    }

    void OnDestroy()
    {

    }



}
