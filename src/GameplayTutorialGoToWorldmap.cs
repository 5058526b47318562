/*
 * For GoToWorldmap actions, marks the sequence's lesson as finished with the tutorial service, but
 * only when the controller has a tutorial with a non-empty id. It then plays a fade-in transition
 * whose callback fills the screen and switches to the world map scene. The action is never
 * reported ended; the scene change takes its place.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialGoToWorldmap : BaseTutorialController {

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	protected override void Awake(){
		base.Awake ();
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

    void Start()
    {
        Init();
    }

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}
    
    void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
        this.action = action;
		if (action == null || action.type != GameplayTutorialAction.ActionType.GoToWorldmap) {
			return;
		}
		if (sender.HasTutorial && !string.IsNullOrEmpty(sender.Sequence.tutorial_id)) {
			ApiHandleService<TutorialService>.Instance.FinishLesson (sender.Sequence.tutorial_id);
		}
		// The scene switch waits for the fade callback, so the screen is covered before the new
		// scene loads.
		Singleton<TransitionController>.Instance.PlayFadeIn(ChangeScene);
    }

	void ChangeScene(TransitionController sender){
		Singleton<TransitionController>.Instance.FillScreen();
		SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap, false);
	}
}
