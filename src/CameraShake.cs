using UnityEngine;

/// <summary>
/// Shakes the camera it sits on. The instance in the scene is reachable through the static action,
/// so hits and landings can start a shake without a reference.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public static CameraShake action;

	public float shakeDuration = 0.3f;
	public float defaultShakeAmount = 0.05f;

	private float shakeAmount;
	private float shakeTimeLeft;
	private Vector3 originalLocalPosition;

	public bool IsShaking
	{
		get { return shakeTimeLeft > 0f; }
	}

	void Awake()
	{
		action = this;
	}

	void OnDestroy()
	{
		if (action == this)
		{
			action = null;
		}
	}

	/// <summary>
	/// A shake started while one runs restarts the timer and keeps the original position.
	/// </summary>
	public void EnableShake(float amount = -1f)
	{
		if (!IsShaking)
		{
			originalLocalPosition = transform.localPosition;
		}

		shakeAmount = amount > 0f ? amount : defaultShakeAmount;
		shakeTimeLeft = shakeDuration;
	}

	void Update()
	{
		if (!IsShaking)
		{
			return;
		}

		shakeTimeLeft -= Time.deltaTime;

		if (shakeTimeLeft > 0f)
		{
			Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeAmount;
			transform.localPosition = originalLocalPosition + offset;
		}
		else
		{
			transform.localPosition = originalLocalPosition;
		}
	}
}
