/*
 * For HoldPortrait actions, shows lesson "fight_1" with the source unit's ability button placed
 * without an arrow, and attaches a tap-and-hold hint to the placed button. Clicks and activation
 * on the placed button do nothing. Showing character info forwards to the real button, closes the
 * lesson and removes the hint. Hiding it forwards as well, destroys the placed button and ends the
 * action, so the action completes only after the info has been shown and then hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialHoldPortrait : BaseTutorialController {

	public GameObject tapAndHoldPrefab;

	GameplayTutorialController controller;
    GameplayTutorialAction action;

	ActiveAbilityButton abilityButton;
	GameObject tapAndHold;

	/// <summary>
	/// Hint placement in the placed button's local space: 50 units up by default, scaled uniformly
	/// to 0.75.
	/// </summary>
	public Vector3 offset = new Vector3(0, 50, 0);
	public float scale = 0.75f;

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
		if (action == null || action.type != GameplayTutorialAction.ActionType.HoldPortrait) {
			return;
		}
		ShowCue ();
	}

	void ShowCue(){
		TeamBoardController board = controller.gameplay.teamController.Board;

		UnitSlot slot = board.GetSlot (action.GetCorrectedSrc ());

		// The source slot must hold a PlayerCharacterUnit, otherwise the next line throws.
		PlayerCharacterUnit playerUnit = slot.ContentUnit as PlayerCharacterUnit;

		abilityButton = playerUnit.AbilityButton;

        ApiHandleService<TutorialService>.Instance.FillFakeLessonForGameplay();

		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;

		tutorial.Show ("fight_1", OnTutorialShowing, ()=>{} );
	}

	void OnTutorialShowing(){
		LessonManager tutorial = ApiHandleService<TutorialService>.Instance.lessonManager;
		GameObject go = tutorial.PlaceActionButton (abilityButton.gameObject, LessonManager.ActiveButtonPosition.NoArrow);

		ActiveAbilityButton newButton = go.GetComponent<ActiveAbilityButton> ();

		newButton.button.onClick.RemoveAllListeners();
		newButton.ActivateOverride = ()=>{
		};
		newButton.ShowCharacterInfoOverride = ()=>{
			abilityButton.ShowCharacterInfo();
			tutorial.onClose();
			// Unity's null check also treats an already destroyed hint as null, so a repeated show
			// does not destroy it twice.
			if (tapAndHold != null) {
				Destroy (tapAndHold);
			}
		};
		newButton.HideCharacterInfoOverride = ()=>{
			abilityButton.HideCharacterInfo();
			Destroy (newButton.gameObject);
			controller.ActionEndedDelayed();
		};

		// The hint is parented to the placed button, so destroying that button also removes any
		// hint that is still shown.
		tapAndHold = Util.CreatePrefab(tapAndHoldPrefab, go.transform);
		tapAndHold.transform.localPosition = offset;
		tapAndHold.transform.localScale = Vector3.one * scale;

        InfinityBaseDialogClass lessonModal = tutorial.lessonParts [tutorial.currentLessonPart].lessonModal.GetComponent<InfinityBaseDialogClass>();
        if (lessonModal != null) {
            lessonModal.gameObject.SetActive(false);
        }
    }
}
