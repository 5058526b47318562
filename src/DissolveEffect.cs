using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the object's renderers out over fadeDuration, then hides them.
/// </summary>
public class DissolveEffect : MonoBehaviour
{
	public float fadeDuration = 1f;

	private bool isFading;
	private float dissolveAmount;

	public bool IsFading
	{
		get { return isFading; }
	}

	public float DissolveAmount
	{
		get { return dissolveAmount; }
	}

	/// <summary>
	/// A second call while fading is ignored.
	/// </summary>
	public void FadeOut()
	{
		if (isFading || !gameObject.activeInHierarchy)
		{
			return;
		}

		StartCoroutine(FadeOutRoutine());
	}

	IEnumerator FadeOutRoutine()
	{
		isFading = true;
		float startTime = Time.time;

		while (dissolveAmount < 1f)
		{
			dissolveAmount = fadeDuration > 0f ? Mathf.Clamp01((Time.time - startTime) / fadeDuration) : 1f;
			yield return null;
		}

		foreach (Renderer meshRenderer in GetComponentsInChildren<Renderer>())
		{
			meshRenderer.enabled = false;
		}

		isFading = false;
	}
}
