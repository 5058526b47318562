/*
 * Calls RaiseOnFeedbackEnd on the UnitAttackFeedback of the Animator's GameObject exactly once per
 * visit to the animator state it is attached to. The call comes on the first update past hitTime,
 * or on exit if the state is left earlier. The controller is looked up again and the flag reset on
 * each entry.
 */
using UnityEngine;

public class AttackAnimationStateBehavior : StateMachineBehaviour
{
    UnitAttackFeedback controller;
    bool raised;

    /// <summary>
    /// A fraction of the clip's normalized time. At 0.5, the call fires on the first update after
    /// the clip passes halfway.
    /// </summary>
    [Range(0,0.9f)]
    public float hitTime = 0.5f;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        raised = false;
        controller = animator.GetComponent<UnitAttackFeedback>();
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!raised && controller != null && stateInfo.normalizedTime > hitTime) {
            raised = true;
            controller.RaiseOnFeedbackEnd();
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!raised && controller != null) {
            controller.RaiseOnFeedbackEnd();
        }
    }
}
