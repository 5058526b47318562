/*
 * Presents the speed-up lesson during X2Speed steps. The tutorial service fills a gameplay lesson,
 * and its "fight_1" part is shown. When the lesson shows, a button made from the x2 button is
 * placed as the lesson's action button. Pressing it closes the lesson, toggles speed on the real
 * button, destroys the placed button and advances the controller one frame later.
 */
using UnityEngine;

public class GameplayTutorialX2Cue : BaseTutorialController
{
    public X2ButtonController x2Button;

    private GameplayTutorialController			controller;
    private GameplayTutorialAction  			action;

    protected override void Awake()
    {
        base.Awake();

        this.controller = this.GetComponent<GameplayTutorialController>();
        this.controller.OnActionChanged += this.OnActionChanged;
    }

    private void Start()
    {
        base.Init();
    }

    private void OnDestroy()
    {
        this.controller.OnActionChanged -= this.OnActionChanged;
    }
   
    private void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;

        this.UpdateCue();
    }

    private void UpdateCue()
    {
        if (this.action != null && this.action.type == GameplayTutorialAction.ActionType.X2Speed)
        {
            this.ShowCue();
        }
    }

    private void ShowCue()
    {
        ApiHandleService<TutorialService>.Instance.FillFakeLessonForGameplay ();
        LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;

        tutorial.Show("fight_1", this.OnTutorialShowing, this.OnTutorialClosed);
    }

    private void OnTutorialShowing()
    {
        LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;

        // modal button to replace
        GameObject newButtonObject = tutorial.PlaceActionButton(this.x2Button.gameObject, LessonManager.ActiveButtonPosition.Left);

        X2ButtonController newButton = newButtonObject.GetComponent<X2ButtonController>();
        // Listeners on the placed button are removed, and its behavior is supplied through
        // ActionOverride.
        newButton.button.onClick.RemoveAllListeners();

        newButton.ActionOverride = delegate()
        {
            tutorial.onClose.Invoke();

            this.x2Button.ToggleSpeedUp();
            
            GameObject.Destroy(newButton.gameObject);

            // The advance waits one frame, until after this handler has returned.
            this.controller.ActionEndedDelayed();
        };


        // The current lesson part's dialog is hidden when it has an InfinityBaseDialogClass
        // component.
        InfinityBaseDialogClass ttc = tutorial.lessonParts[tutorial.currentLessonPart].lessonModal.GetComponent<InfinityBaseDialogClass>();
        if(ttc!=null){
            ttc.gameObject.SetActive(false);
        }
    }
    
    

    private void OnTutorialClosed()
    {
    }
}
