/*
 * Eases the camera toward an anchor transform chosen by game state: positioning, running or
 * fighting. It subscribes to GameplayManager state changes in Awake and unsubscribes in OnDestroy.
 * Other states, or states whose anchor is unassigned, keep the current target, which starts as the
 * camera's own transform.
 */
using UnityEngine;

public class GameplayCameraController : MonoBehaviour
{
	public GameplayManager gameplayManager;

	public Transform runningTransform;
	public Transform positioningTransform;
	public Transform fightingTransform;

    public float moveDuration;

	private Transform targetTransform;

    void Awake()
    {
		targetTransform = transform;

        gameplayManager.OnGameStateChanged += OnGameStateChanged;
    }

    void OnDestroy()
    {
        gameplayManager.OnGameStateChanged -= OnGameStateChanged;
    }

    public void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
		if (newState == GameStateEnum.TeamPositioning && positioningTransform != null)
        {
			targetTransform = positioningTransform;
		} else if (newState == GameStateEnum.Running && runningTransform != null)
        {
			targetTransform = runningTransform;
        }
		else if (newState == GameStateEnum.Fighting && fightingTransform != null)
		{
			targetTransform = fightingTransform;
		}
    }

	void Update()
	{
        // A floor of 0.1 keeps the divisor below away from zero.
        if(moveDuration < 0.1f)
        {
            moveDuration = 0.1f;
        }

        // Unscaled time keeps the camera moving during slow motion. For example, with moveDuration
        // 0.5 at 60 fps the factor is 1.5 × 0.0167 / 0.5 ≈ 0.05, so each frame closes about 5% of
        // the remaining gap.
        float transitionFactor = 1.5f * Time.unscaledDeltaTime / moveDuration;

        transform.position = Vector3.Lerp(transform.position, targetTransform.position, transitionFactor);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetTransform.rotation, transitionFactor);
    }
}
