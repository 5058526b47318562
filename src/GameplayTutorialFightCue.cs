/*
 * For StartFight actions, makes the fight button visible and clickable, fills the tutorial service
 * with its gameplay placeholder lesson and shows lesson "fight_1". Once the lesson appears, it
 * places the fight button as the lesson's action button on the right and hides the current lesson
 * part's modal dialog, leaving only the placed button. The action is not reported ended here.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialFightCue : BaseTutorialController {

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	protected override void Awake(){
		base.Awake ();
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

	void Start()
	{
		Init ();
	}

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}
    
    void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
        this.action = action;
		UpdateCue();
    }

    void UpdateCue(){
		if (action == null || action.type != GameplayTutorialAction.ActionType.StartFight) {
			return;
		}
		ShowCue ();
	}

	void ShowCue(){
		controller.fightButton.interactable = true;
		controller.fightButton.gameObject.SetActive(true);
        
        // The lesson data is filled before Show so that lesson "fight_1" can be found.
        ApiHandleService<TutorialService>.Instance.FillFakeLessonForGameplay();

		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;
		tutorial.Show ("fight_1", OnTutorialShowing, OnTutorialClosed);
	}

	void OnTutorialShowing(){
        LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;
        tutorial.PlaceActionButton (controller.fightButton.gameObject, LessonManager.ActiveButtonPosition.Right);

        // The modal is hidden only when it carries an InfinityBaseDialogClass component.
        InfinityBaseDialogClass lessonModal = tutorial.lessonParts [tutorial.currentLessonPart].lessonModal.GetComponent<InfinityBaseDialogClass>();
        if (lessonModal != null) {
            lessonModal.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Empty on purpose: closing the lesson does not advance the tutorial from this component.
	/// </summary>
	void OnTutorialClosed(){
	}
}
