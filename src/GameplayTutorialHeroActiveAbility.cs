/*
 * For HeroActiveAbility actions, finds the player unit in the action's source slot and its ability
 * button, then shows lesson "fight_1". When the lesson appears, it places the ability button
 * through the lesson manager, disables hold handling on the placed button and makes a click
 * activate it. Activating the placed button activates the real board button, destroys the placed
 * one, closes the lesson and ends the action. Showing and hiding character info is turned into a
 * no-op on the placed button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialHeroActiveAbility : BaseTutorialController {

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	ActiveAbilityButton abilityButton;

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
		UpdateCue();
    }

    void UpdateCue(){
		if (action == null || action.type != GameplayTutorialAction.ActionType.HeroActiveAbility) {
			return;
		}
		ShowCue ();
	}

	void ShowCue(){
		TeamBoardController board = controller.gameplay.teamController.Board;

		UnitSlot slot = board.GetSlot (action.GetCorrectedSrc ());

		// The source slot must hold a PlayerCharacterUnit; any other content makes the cast null
		// and the next line throw.
		PlayerCharacterUnit playerUnit = slot.ContentUnit as PlayerCharacterUnit;

		abilityButton = playerUnit.AbilityButton;

        ApiHandleService<TutorialService>.Instance.FillFakeLessonForGameplay();

		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;

		tutorial.Show ("fight_1", OnTutorialShowing, ()=>{} );
	}

	void OnTutorialShowing(){
		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;
		GameObject go = tutorial.PlaceActionButton (abilityButton.gameObject, LessonManager.ActiveButtonPosition.Bottom);

		ActiveAbilityButton newButton = go.GetComponent<ActiveAbilityButton> ();

		// Hold events are disabled so that only a tap on the placed button can act.
		ButtonHoldingEvent[] buttonHoldingEvents = 	newButton.GetComponentsInChildren<ButtonHoldingEvent>();
		foreach(ButtonHoldingEvent e in buttonHoldingEvents){
			e.enabled = false;
		}

		// Existing click listeners are dropped so that a click only triggers the activation path
		// set up below.
		newButton.button.onClick.RemoveAllListeners();
        newButton.button.onClick.AddListener(()=>{
            newButton.Activate(false);
        });
		newButton.ActivateOverride = ()=>{
            abilityButton.Activate(false);
			Destroy (newButton.gameObject);
			tutorial.onClose();
			controller.ActionEndedDelayed();
		};
		newButton.ShowCharacterInfoOverride = ()=>{
		};
		newButton.HideCharacterInfoOverride = ()=>{
		};

        // The lesson's modal is hidden, so only the placed button remains as the prompt.
        InfinityBaseDialogClass lessonModal = tutorial.lessonParts [tutorial.currentLessonPart].lessonModal.GetComponent<InfinityBaseDialogClass>();
        if (lessonModal != null) {
            lessonModal.gameObject.SetActive(false);
        }
    }

	
}
