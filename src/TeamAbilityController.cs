using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller for active abilities of team characters
/// </summary>
public class TeamAbilityController : MonoBehaviour
{
    /// <summary>
    /// Pool container object that contains the information of character abilities
    /// </summary>
    public GameObject abilityContainer;

    /// <summary>
    /// Link to the base class that represents the team of characters
    /// </summary>
    public TeamController teamController;

    /// <summary>
    /// Link to the info panel object that displayed when player touches any ability button
    /// </summary>
    public GameplayCharacterInfoPanel characterInfoPanel;

    /// <summary>
    /// The gameplay manager.
    /// </summary>
    public GameplayManager gameplayManager;

    /// <summary>
    /// the waves controller.
    /// </summary>
    public WavesController wavesController;

    /// <summary>
    /// Reference to LevelInitializer to determine ability settings per battle
    /// </summary>
    public LevelInitializer levelInitializer;

    /// <summary>
    /// Ability buttons of team
    /// </summary>
    private List<ActiveAbilityButton> abilityButtons = new List<ActiveAbilityButton>();

    /// <summary>
    /// Buttons which has been selected by player
    /// </summary>
    private List<ActiveAbilityButton> selectedAbilityButtons = new List<ActiveAbilityButton>();

    void Awake()
    {
        this.gameplayManager.OnGameStateChanged += OnGameStateChanged;
    }

    void OnDestroy() {
        this.gameplayManager.OnGameStateChanged -= OnGameStateChanged;
    }

    public void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        if (newState == GameStateEnum.PrePositioning)
        {
            // Each new positioning phase starts with an empty ability queue and clears the shown
            // numbers.
            RemoveQueueNumberFromButtons();
        }
    }

    /// <summary>
    /// Refresh queue numbers on buttons to display them correctly to the player
    /// </summary>
    void RemoveQueueNumberFromButtons()
    {
        foreach (ActiveAbilityButton button in selectedAbilityButtons)
        {
            button.ClearQueueText();
        }
        // Empty the list
        selectedAbilityButtons.Clear();
    }

    /// <summary>
    /// Clears the ability button list.
    /// </summary>
    public void ClearAbilityButtonList()
    {
        // Unregister the button events
        foreach (var btn in abilityButtons)
        {
            // Detaches the handlers added in AddAbilityButton before the button objects are
            // erased.
            btn.OnButtonDisabled -= RemoveButtonFromQueue;
            gameplayManager.OnGameStateChanged -= btn.OnGameStateChanged;
        }

        Util.EraseList(abilityContainer.transform);
        abilityButtons.Clear();
        selectedAbilityButtons.Clear();
    }

    /// <summary>
    /// Adds the ability button.
    /// </summary>
    /// <param name="playerUnit">The player unit.</param>
    /// <param name="playerCharacterUnit">The player character unit.</param>
    public void AddAbilityButton(PlayerCharacterRO playerUnit, PlayerCharacterUnit playerCharacterUnit)
    {
        // Create ability button from prefab
        ActiveAbilityButton abilityButton = ActiveAbilityButton.CreateObject(this.abilityContainer);
        abilityButton.Init(playerUnit, playerCharacterUnit, this.characterInfoPanel, this);
        gameplayManager.OnGameStateChanged += abilityButton.OnGameStateChanged;
        abilityButton.OnButtonDisabled += RemoveButtonFromQueue;
        abilityButton.holdingEffect.Init(teamController.Positioning);

        // Add selection handling, it's defined here to inject params into callback
        abilityButton.OnButtonPressed += delegate() { SelectAbility(abilityButton); };

        // Add button to the button list
        abilityButtons.Add(abilityButton);

        // Add Button link to the card unit
        playerCharacterUnit.SetAbilityButton(abilityButton);
    }

    /// <summary>
    /// Makes the user select the button and active the ability of the card for current battle
    /// </summary>
    public void SelectAbility(ActiveAbilityButton abilityButton)
    {
        // Check if not selected
        if (!selectedAbilityButtons.Contains(abilityButton))
        {
            // Check possibility to queue
            if (CanQueueAbility())
            {
                // When the per-turn limit is reached the press is ignored, but the queue text is
                // still refreshed below.
                selectedAbilityButtons.Add(abilityButton);
            }
        }
        else
        {
            // User tapped the button 2nd time
            RemoveButtonFromQueue(abilityButton);
        }

        UpdateAbilityQueue();
    }

    /// <summary>
    /// Removes the ability from the queue so it can't be activated for current battle.
    /// </summary>
    public void RemoveButtonFromQueue(ActiveAbilityButton abilityButton)
    {
        selectedAbilityButtons.Remove(abilityButton);
        abilityButton.ClearQueueText();
        UpdateAbilityQueue();
    }

    /// <summary>
    /// Updates queue information and texts for player
    /// </summary>
    private void UpdateAbilityQueue()
    {
        for (int i = 0; i < selectedAbilityButtons.Count; i++)
        {
            // Queue numbers start at 1 in selection order, e.g. a second pick shows 2.
            selectedAbilityButtons[i].UpdateQueueText(i + 1);
        }

        ReOrderPlayerCharacterList();
    }

    /// <summary>
    /// Changes the order of ability activation based on selected cards
    /// </summary>
    private void ReOrderPlayerCharacterList()
    {
        foreach (var abilityButton in abilityButtons)
        {
            if (selectedAbilityButtons.Contains(abilityButton))
            {
                // Relies on queueNumber being set by the UpdateQueueText call just made above.
                abilityButton.GetPlayerCharacterunit().attackOrder = abilityButton.queueNumber;
            }
            else
            { 
                // Move the not selected to the tail
                abilityButton.GetPlayerCharacterunit().attackOrder = Int32.MaxValue;
            }
        }
        // sort characters in the queue, to have the natural order after selection
        teamController.teamUnits.Sort(SortByAbilityQueue);
    }

    /// <summary>
    /// Sorts the characters in the team by their queue number
    /// </summary>
    public int SortByAbilityQueue(PlayerCharacterUnit p1, PlayerCharacterUnit p2)
    {
        return p1.attackOrder.CompareTo(p2.attackOrder);
    }

    /// <summary>
    /// Checks the possibility to add a new ability to queue
    /// </summary>
    public bool CanQueueAbility()
    {
        // A limit of 0 or less blocks queuing entirely.
        return levelInitializer.GetPlayerMaxAbilitiesUsagePerTurn() > selectedAbilityButtons.Count;
    }

    /// <summary>
    /// Should be called for a card unit when any ability is activated for use.
    /// Removes the first queued ability.
    /// </summary>
    public void UnQueueFirstAbility()
    {
        // Checks for invalid state, possible causing exceptions
        if (selectedAbilityButtons == null || selectedAbilityButtons.Count == 0)
        {
            return;
        }
        // Simply removes first item from the queue
        RemoveButtonFromQueue(selectedAbilityButtons[0]);
    }
}
