/*
 * Raises OnTimeStopDetected, passing itself, when a collider tagged as slow motion enters its
 * trigger.
 */
using UnityEngine;
public class FightDetector : MonoBehaviour
{
    public delegate void TimeStopDetectedHandler(FightDetector sender);
    // Emitted when a slowmotion (TimeStop) zone is detected
    public event TimeStopDetectedHandler OnTimeStopDetected;

    void OnTriggerEnter(Collider other)
    {
        // With no subscribers the event is null, so nothing is raised.
        if (OnTimeStopDetected != null && other.tag == GlobalVariables.TAG_SLOW_MOTION)
        {
            OnTimeStopDetected(this);
        }
    }
}
