using UnityEngine;

/// <summary>
/// Icon of the ability being cast, shown over the caster.
/// </summary>
public class AbilityIndicator : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;

	private string iconSrc;

	public string IconSrc
	{
		get { return iconSrc; }
	}

	public void SetIcon(string src)
	{
		iconSrc = src;

		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = SpriteManager.Instance.GetImage(src);
		}
	}
}
