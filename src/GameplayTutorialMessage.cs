/*
 * For Message actions, builds a single-part lesson and shows it under the sequence's tutorial id.
 * The lesson has an optional title, the action's message and an OK button. The tutorial service's
 * lesson manager is created here if it does not exist yet. Closing the lesson ends the action.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialMessage : BaseTutorialController {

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
		if (action != null && action.type == GameplayTutorialAction.ActionType.Message) {
			ShowCue ();
		}
	}

	void ShowCue(){
        string message = action.GetMessage();
		if ( ApiHandleService<TutorialService>.Instance.lessonManager == null) {
			ApiHandleService<TutorialService>.Instance.lessonManager = new LessonManager ();
		}
		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;
		string title = string.Empty;
		// The title stays empty when the action has no title_key.
		if (!string.IsNullOrEmpty (action.title_key)) {
			title = Util.GetWord (action.title_key, action.title_msg);
		}
        LondonLesson lesson = new LondonLesson (controller.Sequence.tutorial_id, title, message, Util.GetWord ("text_button_ok", "OK"));
        lesson.SetDialogSize(InfinityDialogAbstractClass.DialogSize.Middle);
        // Any existing lesson parts are cleared, so the dialog shows only this message and
        // currentLessonPart cannot point at leftover parts.
        tutorial.lessonParts.Clear();
		tutorial.lessonParts.Add (lesson);
		tutorial.Show(controller.Sequence.tutorial_id, OnTutorialShowing, OnTutorialClosed);
	}

	void OnTutorialShowing(){
	}

	void OnTutorialClosed(){
        controller.ActionEnded();
    }
}
