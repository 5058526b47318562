/*
 * Keeps the attack button clickable only while the game is in team positioning, combat mode is
 * manual and the tutorial allows the fight button. Clicks go to the gameplay UI controller's
 * attack handler. Start checks all three references before it subscribes to game-state and
 * combat-mode changes and wires the click. Each change re-evaluates the button, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackButtonController : MonoBehaviour 
{
    public Button attackButton;
    
    public GameplayManager gameplayManager;
    public AutoCombatUIManager autoCombatManager;
    
    void Start () 
    {
        // Each missing reference logs and returns before any subscription, so a partly set up
        // component never reacts to events and leaves the button's interactable state untouched.
        if (gameplayManager == null) 
        {
            ConsoleLog.Log("[AttackButton] Set reference to gameplayManager component!");
            return;
        }

        if (autoCombatManager == null)
        {
            ConsoleLog.Log("[AttackButton] Set reference to autoCombatManager component!");
            return;
        }

        if (attackButton == null) 
        {
            ConsoleLog.Log("[AttackButton] Set reference to attackButton gameobject!");
            return;   
        }
        
        gameplayManager.OnGameStateChanged += OnGameStateChanged;
        autoCombatManager.OnCombatStateChanged += OnAutoCombatStateChanged;
        attackButton.onClick.AddListener(gameplayManager.uiController.OnAttackButton);
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        CheckButtonState();
    }

    private void OnAutoCombatStateChanged(AutoCombatUIManager.CombatMode newCombatMode)
    {
        CheckButtonState();
    }
    
    /// <summary>
    /// Both handlers share this check because it reads current state rather than event arguments.
    /// Outside team positioning, or when not in manual mode, the tutorial is never asked and the
    /// button ends up non-interactable.
    /// </summary>
    private void CheckButtonState()
    {
        bool allowed = false;

        if (gameplayManager.GameState == GameStateEnum.TeamPositioning
            && autoCombatManager.combatMode == AutoCombatUIManager.CombatMode.Manual)
        {
            allowed = gameplayManager.tutorialController.IsFightButtonAllowed();
        }

        // The property is written only when it differs from the computed value.
        if (attackButton.interactable != allowed)
        {
            attackButton.interactable = allowed;
        }
    }
    
    private void OnDestroy()
    {
        // The guards let OnDestroy run even when Start returned early because a reference was
        // never set.
        if (gameplayManager != null) gameplayManager.OnGameStateChanged -= OnGameStateChanged;
        if (autoCombatManager != null) autoCombatManager.OnCombatStateChanged -= OnAutoCombatStateChanged;
    }
}
