/*
 * Shows the slot grid of the TeamBoard on the same GameObject only while the game state is
 * TeamPositioning, following the assigned GameplayManager's state-change event.
 */
using UnityEngine;

public class SelectionUIController : MonoBehaviour
{
    public GameplayManager gameplayManager;
    TeamBoard board;

    private void Awake()
    {
        board = GetComponent<TeamBoard>();
        if (gameplayManager != null)
        {
            // Subscribing here covers a manager assigned in the Inspector; the grid's initial
            // visibility is set later in Start.
            gameplayManager.OnGameStateChanged += OnGameStateChanged;
        }
    }

    private void Start()
    {
        if (gameplayManager != null)
        {
            ActivatePositionGrid(gameplayManager.GameState == GameStateEnum.TeamPositioning);
        }
    }

    public void SetGameplayManager(GameplayManager gameplayManager)
    {
        // The old manager is unsubscribed first so a replaced manager no longer drives this grid
        // and the handler is not attached twice.
        if (this.gameplayManager != null)
        {
            this.gameplayManager.OnGameStateChanged -= OnGameStateChanged;
        }
        this.gameplayManager = gameplayManager;
        if (gameplayManager != null)
        {
            gameplayManager.OnGameStateChanged += OnGameStateChanged;
            // Applied at once because no state-change event may arrive before the next transition.
            ActivatePositionGrid(gameplayManager.GameState == GameStateEnum.TeamPositioning);
        }
    }

    private void OnDestroy()
    {
        if (gameplayManager == null)
        {
            return;
        }
        gameplayManager.OnGameStateChanged -= OnGameStateChanged;
    }

    public void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        ActivatePositionGrid(newState == GameStateEnum.TeamPositioning);
    }

    private void ActivatePositionGrid(bool isActive)
    {
        // In bot play the grid is never shown or hidden.
        if (TestGameplay.IsBotPlay)
        {
            return;
        }
        for (int i = 0; i < board.Dimension.x; i++)
        {
            for (int j = 0; j < board.Dimension.y; j++)
            {
                UnitSlot slot = board.GetSlot(i, j);
                if (slot != null)
                {
                    slot.Appearance.SetVisible(isActive);
                }
            }
        }
    }
}
