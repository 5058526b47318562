using System.Collections;
using UnityEngine;

/// <summary>
/// Spell effect spawned by casts and deaths: it shows for duration seconds and then removes its
/// object.
/// </summary>
public class CastSpellEffect : MonoBehaviour
{
	public float duration = 2f;

	public IEnumerator PlayEffect()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			particle.Play();
		}

		yield return new WaitForSeconds(duration);

		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
