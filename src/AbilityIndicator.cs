using UnityEngine;

/// <summary>
/// Icon of the ability being cast, shown over the caster.
/// </summary>
public class AbilityIndicator : MonoBehaviour
{
	public SpriteRenderer icon;

	private string iconSrc;

	public string IconSrc
	{
		get { return iconSrc; }
	}

	public void SetIcon(string src)
	{
		iconSrc = src;

		if (icon != null)
		{
			icon.sprite = SpriteManager.Instance.GetImage(src);
		}
	}
}
