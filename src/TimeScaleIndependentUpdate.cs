using UnityEngine;

/// <summary>
/// Measures each frame's length in real time, so subclasses can animate while the game's time is
/// slowed or paused.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
	protected float deltaTime;
	private float lastRealtime;

	protected virtual void Awake()
	{
		lastRealtime = Time.realtimeSinceStartup;
	}

	protected virtual void Update()
	{
		float now = Time.realtimeSinceStartup;
		deltaTime = now - lastRealtime;
		lastRealtime = now;
	}
}
