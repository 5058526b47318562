/*
 * For Image actions, opens an image dialog showing the action's sprite. Its title comes from
 * title_key with title_msg when title_key is set, otherwise from key with msg, and it has no title
 * if both are empty. Closing the dialog ends the action.
 */
using UnityEngine;

public class GameplayTutorialImageMessage : MonoBehaviour
{

	GameplayTutorialController controller;
	GameplayTutorialAction action;

	void Awake(){
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}

	void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
		this.action = action;
		UpdateCue();
	}

	void UpdateCue(){
        if (action != null && action.type == GameplayTutorialAction.ActionType.Image) {
            ShowCue();
		}
	}

	void ShowCue(){
        LondonImageDialog imageDialog = LondonImageDialog.ShowForResult(null, OnImageClosed);
        if (!string.IsNullOrEmpty(action.title_key))
        {
            imageDialog.SetTitle(action.title_key, action.title_msg);
        }
        else if (!string.IsNullOrEmpty(action.key))
        {
            imageDialog.SetTitle(action.key, action.msg);
        }

        imageDialog.Controller.Init(action.sprite);
    }

	/// <summary>
	/// The confirmed flag is ignored; any way of closing the dialog advances the tutorial.
	/// </summary>
	void OnImageClosed(LondonBaseConfirmDialog sender, bool confirmed){
		controller.ActionEnded ();
	}
}
