/*
 * One buff slot that draws its icon either through the inherited UI image or through a
 * SpriteRenderer, loading sprites by name from SpriteManager. It remembers which ability it shows,
 * so BuffIconController can find and rebuild slots. Half and full visibility change only the
 * image's alpha.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BuffIcon : ImageDialogButton {
    private AbilityGameplayTO ability;
    private Color halfVisible = new Color(1, 1, 1, 0.5f),
    fullVisible = new Color(1, 1, 1, 1f);
    /// <summary>
    /// 보여지는 Buff Icon
    /// </summary>
    public SpriteRenderer buffSprite;

	public AbilityGameplayTO Ability
	{
		get
		{
			return ability;
		}
		set
		{
			this.ability = value;
		}
	}

	public void HalfVisibleIcon()
	{
		this.image.color = this.halfVisible;
	}

	public void FullVisibleicon()
	{
		this.image.color = this.fullVisible;
	}

	public void SetSprite(string imageName)
	{
		this.buffSprite.sprite = SpriteManager.Instance.GetImage(imageName, true);
	}
    public void SetEmptySprite()
    {
		this.buffSprite.sprite = SpriteManager.Instance.EmptySprite;
	}
}
