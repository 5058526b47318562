/*
 * Picks one of the configured start camera controllers at random and starts its animation. This
 * happens on request through RunCamera, or one frame after the component is enabled in test mode.
 * The chosen controller's distance and animation state name are copied into public fields.
 */
using System.Collections;
using UnityEngine;

public class GameplayStartCameraManager : Singleton<GameplayStartCameraManager>
{
    public GameplayStartCameraController[] startCameraControllers;
    private GameplayStartCameraController currentController;

    public string currentState;

    public bool isTestMode;

    private void OnEnable()
    {
        if (isTestMode)
        {
            StartCoroutine(ActivateAfterStart());
        }
    }

    private IEnumerator ActivateAfterStart()
    {
        // Waiting one frame gives the controllers' Start methods, which fetch the animator and
        // mover, a chance to run before StartAnimation uses them.
        yield return null;
        ActivateRandomCameraController();
    }

    public void RunCamera()
    {
        ActivateRandomCameraController();
    }

    private void ActivateRandomCameraController()
    {
        if (!enabled)
        {
            return;
        }

        int randomIndex;

        if (startCameraControllers.Length == 0)
        {
            return;
        }

        
        // Integer Random.Range excludes its upper bound, so with three controllers the index is 0,
        // 1 or 2.
        randomIndex = Random.Range(0, startCameraControllers.Length);

        var newController = startCameraControllers[randomIndex];
        
        newController.StartAnimation(isTestMode);

        distance = newController.distance;
        currentState = newController.animState;
    }

    public float? distance;
}
