using UnityEngine;

/// <summary>
/// Crack left on the ground where a boss lands: hidden until Play, then shown and its particles
/// started, and removed again after lifetime seconds.
/// </summary>
public class GroundCrackingEffect : MonoBehaviour
{
	public float lifetime = 5f;

	private bool isPlaying;

	public bool IsPlaying
	{
		get { return isPlaying; }
	}

	void Awake()
	{
		gameObject.SetActive(false);
	}

	public void Play()
	{
		isPlaying = true;
		gameObject.SetActive(true);

		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			particle.Play();
		}

		Invoke("Stop", lifetime);
	}

	void Stop()
	{
		isPlaying = false;
		gameObject.SetActive(false);
	}
}
