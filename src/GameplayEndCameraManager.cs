/*
 * Plays a camera-pivot animation state when the gameplay manager raises its win, defeat or revive
 * event. Start takes the animator and gameplay manager from the shared TeamAnimationController
 * instance and subscribes the three handlers. OnDestroy removes those handlers again.
 */
using UnityEngine;

public class GameplayEndCameraManager : MonoBehaviour
{
    private TeamMover mover = null;
    private Animator animator = null;
    private GameplayManager gameplayManager;
    
    public string animStateWinGame;
    public string animStateLoseGame;
    public string animStateRevive;

    void Start()
    {
        animator = TeamAnimationController.Instance.cameraPivotAnimator;
        mover = TeamAnimationController.Instance.teamMover;
        gameplayManager = TeamAnimationController.Instance.gameplayManager;
        gameplayManager.OnPlayerWin += this.StartWinCameraAnimation;
        gameplayManager.OnPlayerDefeated += this.StartLoseCameraAnimation;
        gameplayManager.OnRevived += this.StartReviveCameraAnimation;
    }

    public void StartWinCameraAnimation(GameplayManager sender)
    {
        // Layer 0 and normalized time 0 restart the state from its first frame even if it is
        // already playing.
        animator.Play(animStateWinGame, 0, 0f);
    }
    
    public void StartLoseCameraAnimation(GameplayManager sender)
    {
        animator.Play(animStateLoseGame, 0, 0);
    }

    public void StartReviveCameraAnimation(GameplayManager sender)
    {
        animator.Play(animStateRevive, 0, 0);
    }

    private void OnDestroy()
    {
	    // If Start never ran, nothing was subscribed and there is no manager to detach from.
	    if (gameplayManager == null)
	    {
		    return;
	    }
        gameplayManager.OnPlayerWin -= this.StartWinCameraAnimation;
        gameplayManager.OnPlayerDefeated -= this.StartLoseCameraAnimation;
        gameplayManager.OnRevived -= this.StartReviveCameraAnimation;
    }
}
