/*
 * For Conversation actions, starts the conversation named by the action's key through
 * ConversationService. It reports the action ended only from the conversation's completion
 * callback, so the tutorial sequence waits until the dialogue is over. Other action types are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayTutorialConversation : BaseTutorialController {

    GameplayTutorialController controller;
    GameplayTutorialAction action;

    protected override void Awake()
    {
        base.Awake();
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

    void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        this.action = action;
        if (action == null || action.type != GameplayTutorialAction.ActionType.Conversation)
        {
            return;
        }
        ShowConversation();
    }
    
    void ShowConversation(){
		string key = action.key;
		// The callback passed here is the only path that advances the tutorial for this action.
		CSharpSingleton<ConversationService>.Instance.StartConversation(key, OnConversationEnded);
    }

	void OnConversationEnded(){
        controller.ActionEnded();
    }
}
