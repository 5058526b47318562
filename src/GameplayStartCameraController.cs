/*
 * Starts one opening camera animation on the shared camera-pivot animator. In test mode it first
 * places the team mover a set distance before its stop point and starts it running.
 */
using UnityEngine;

public class GameplayStartCameraController : MonoBehaviour
{
    public float distance;
    private TeamMover mover = null;
    public string animState;
    private Animator animator = null;
    private bool testMode;
    private bool running;

    void Start()
    {
        animator = TeamAnimationController.Instance.cameraPivotAnimator;
        mover = TeamAnimationController.Instance.teamMover;
    }

    void LateUpdate()
    {
    }

    public void StartAnimation(bool testMode)
    {
        if (testMode)
        {
            var position = mover.transform.position;
            position.z = GetDistance();
            mover.transform.position = position;
            mover.StartRun();
        }
        animator.Play(animState, 0, 0f);
        running = true;
    }

    private float GetDistance()
    {
        // The mover is placed distance units short of its stop Z. For example, stop Z 50 and
        // distance 12 give 38.
        float z = mover.GetStopZ();
        z = z - distance;
        return z;
    }
}
