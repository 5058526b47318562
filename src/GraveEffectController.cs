using UnityEngine;

/// <summary>
/// Plays the collapse effect of a grave: the effect object is shown and its particles started.
/// </summary>
public class GraveEffectController : MonoBehaviour
{
	public GameObject collapseEffect;
	public float effectDuration = 2f;

	private bool isPlaying;

	public bool IsPlaying
	{
		get { return isPlaying; }
	}

	public void PlayEffect()
	{
		isPlaying = true;

		if (collapseEffect != null)
		{
			collapseEffect.SetActive(true);

			foreach (ParticleSystem particle in collapseEffect.GetComponentsInChildren<ParticleSystem>())
			{
				particle.Play();
			}
		}

		Invoke("StopEffect", effectDuration);
	}

	void StopEffect()
	{
		isPlaying = false;

		if (collapseEffect != null)
		{
			collapseEffect.SetActive(false);
		}
	}
}
