using UnityEngine;

/// <summary>
/// Starts, stops and switches on the emission of the particle systems under the object.
/// </summary>
public class ParticleController : MonoBehaviour
{
	public void EnableParticles()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
		{
			particle.gameObject.SetActive(true);
			particle.enableEmission = true;
			particle.Play();
		}
	}

	public void PlayParticles()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			particle.Play();
		}
	}

	public void StopParticles()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			particle.Stop();
		}
	}
}
