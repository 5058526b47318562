/*
 * LerpColorTo stops any running fade and starts a coroutine from the current start colour, so a
 * new call takes over from wherever the last fade stopped.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Lerps the start colour of a particle system to a target colour over fadeDuration.
/// </summary>
public class ParticleFadingEffect : MonoBehaviour
{
	public ParticleSystem particle;
	public float fadeDuration = 1f;

	public void LerpColorTo(Color targetColor)
	{
		if (particle == null)
		{
			particle = GetComponent<ParticleSystem>();
		}

		if (particle == null || !gameObject.activeInHierarchy)
		{
			return;
		}

		StopAllCoroutines();
		StartCoroutine(LerpColorRoutine(particle.startColor, targetColor));
	}

	IEnumerator LerpColorRoutine(Color fromColor, Color targetColor)
	{
		float startTime = Time.time;
		float progress = 0f;

		while (progress < 1f)
		{
			// With fadeDuration at 0 or below, progress is 1 at once, so the colour jumps straight
			// to the target.
			progress = fadeDuration > 0f ? Mathf.Clamp01((Time.time - startTime) / fadeDuration) : 1f;
			particle.startColor = Color.Lerp(fromColor, targetColor, progress);
			yield return null;
		}
	}
}
