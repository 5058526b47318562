using UnityEngine;

/// <summary>
/// Handles dragging actions on slots using currently selected ability on the UI card
/// </summary>
public class TeamAbilityUsageController : MonoBehaviour
{
    /// <summary>
    /// Link to gameplay manager to listen for state changes
    /// </summary>
    public GameplayManager gameplayManager;

    /// <summary>
    /// Link to team controller to have available characters
    /// </summary>
    public TeamController teamController;

    /// <summary>
    /// Reference to slot interaction controller to be notified of drag
    /// </summary>
    public SlotInteractionController interactionController;

    /// <summary>
    /// Whether changing slots is allowed in the current game state
    /// </summary>
    private bool IsChangeAllow;

    /// <summary>
    /// Flag need to determine the beginning of the drag.
    /// </summary>
    private bool isDragStarted;

    /// <summary>
    /// Initial position of the slot.
    /// </summary>
    private Vector3 startPosition;

    /// <summary>
    /// Missing references fall back to components on the same GameObject; interactionController
    /// must be found or subscribing throws.
    /// </summary>
    void Awake()
    {
        if (teamController == null)
            teamController = this.gameObject.GetComponent<TeamController>();

        if (interactionController == null)
            this.interactionController = this.gameObject.GetComponent<SlotInteractionController>();

        this.gameplayManager.OnGameStateChanged += OnGameStateChanged;
        this.interactionController.OnSlotInteractionContinue += OnSlotInteractionContinue;
        this.interactionController.OnSlotInteractionEnd += OnSlotInteractionEnd;
    }

    /// <summary>
    /// The state handler and the slot interaction handlers are removed from their sources.
    /// </summary>
    void OnDestroy()
    {
        this.gameplayManager.OnGameStateChanged -= OnGameStateChanged;
        this.interactionController.OnSlotInteractionContinue -= OnSlotInteractionContinue;
        this.interactionController.OnSlotInteractionEnd -= OnSlotInteractionEnd;
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // On swapping teammember, allow slot change
        IsChangeAllow = newState == GameStateEnum.TeamPositioning;
    }

    public void OnSlotInteractionContinue(UnitSlot slot, RaycastHit hit, bool isDragStarted)
    {
        this.isDragStarted = isDragStarted;
    }

    public void OnSlotInteractionEnd(UnitSlot slot, RaycastHit hit)
    {
    }
}
