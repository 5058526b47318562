using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boss health bar: the fill follows the health ratio, and a loss of health bursts the particles.
/// </summary>
public class FxHpBar : MonoBehaviour
{
	public Image fill;
	public ParticleSystem particles;

	private float healthRatio = 1f;

	public float HealthRatio
	{
		get { return healthRatio; }
	}

	public void UpdateHpBar(int newHP, int oldHP, int maxHP)
	{
		healthRatio = maxHP > 0 ? Mathf.Clamp01((float)newHP / maxHP) : 0f;

		if (fill != null)
		{
			fill.fillAmount = healthRatio;
		}

		if (particles != null && newHP < oldHP)
		{
			particles.Play();
		}
	}
}
