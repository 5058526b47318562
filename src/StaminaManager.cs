using UnityEngine;

/// <summary>
/// The stamina bar's effects: sparks when the bar fills up, a glow while it fills.
/// </summary>
public class StaminaManager : MonoBehaviour
{
	public ParticleSystem staminaFullParticle;
	public ParticleSystem staminaFillingParticle;

	public void PlayStaminaFullFeedback()
	{
		if (staminaFillingParticle != null)
		{
			staminaFillingParticle.Stop();
		}
		if (staminaFullParticle != null)
		{
			staminaFullParticle.Play();
		}
	}

	public void PlayStaminaFillingFeedback()
	{
		if (staminaFillingParticle != null && !staminaFillingParticle.isPlaying)
		{
			staminaFillingParticle.Play();
		}
	}
}
