/*
 * Drives the look of one board slot through matched pairs of calls: each Do or Set method records
 * a state flag in a private field, exposed through a read-only property, and then shows or tints
 * one renderer or effect object, and its Clear or Unlock partner resets both. Every scene
 * reference is optional, so a missing renderer or object is skipped while the flag still changes.
 * This keeps the properties accurate even for slots whose prefab lacks some of the visuals.
 */
using UnityEngine;

/// <summary>
/// The look of one board slot: selection highlight, ability and element tints, target lock,
/// spanning and visibility, plus the effect objects that other controllers toggle directly.
/// </summary>
public class UnitSlotAppearanceController : MonoBehaviour
{
	public GameObject activatingEffect;
	public GameObject buffTarget;
	public GameObject characterHoldingEffect;
	public TargetLineEffect targetLine;

	public SpriteRenderer slotSprite;
	public SpriteRenderer highlightSprite;
	public SpriteRenderer elementSprite;
	public SpriteRenderer abilityIcon;
	public GameObject lockTargetEffect;
	public GameObject spanEffect;

	private bool isHighlighted;
	/// <summary>
	/// Clear whenever no highlight is on, since ClearHighlight resets it together with the flag.
	/// </summary>
	private Color highlightColor = Color.clear;
	private bool isAbilityHighlighted;
	private string abilityBuffSrc;
	private bool isElementHighlighted;
	/// <summary>
	/// None whenever no element highlight is on, since ClearElementHighlight resets it.
	/// </summary>
	private ElementalTypes highlightedElement = ElementalTypes.None;
	private bool isLockedAsTarget;
	private bool isSpanned;
	/// <summary>
	/// Starts true, and only SetVisible changes it.
	/// </summary>
	private bool isVisible = true;

	public bool IsHighlighted { get { return isHighlighted; } }
	public Color HighlightColor { get { return highlightColor; } }
	public bool IsAbilityHighlighted { get { return isAbilityHighlighted; } }
	public string AbilityBuffSrc { get { return abilityBuffSrc; } }
	public bool IsElementHighlighted { get { return isElementHighlighted; } }
	public ElementalTypes HighlightedElement { get { return highlightedElement; } }
	public bool IsLockedAsTarget { get { return isLockedAsTarget; } }
	public bool IsSpanned { get { return isSpanned; } }
	public bool IsVisible { get { return isVisible; } }

	public void DoHighlight(Color color)
	{
		isHighlighted = true;
		highlightColor = color;

		if (highlightSprite != null)
		{
			highlightSprite.color = color;
			highlightSprite.enabled = true;
		}
	}

	public void ClearHighlight()
	{
		isHighlighted = false;
		highlightColor = Color.clear;

		// Only the renderer is disabled and its old color is kept, because the next DoHighlight
		// overwrites the color before enabling it.
		if (highlightSprite != null)
		{
			highlightSprite.enabled = false;
		}
	}

	/// <summary>
	/// Marks the slot as reached by the ability and shows the ability's buff icon on it.
	/// </summary>
	public void DoAbilityHighlight(AbilityVO ability)
	{
		isAbilityHighlighted = true;
		// A null ability still marks the slot and activates buffTarget, but it leaves the source
		// null.
		abilityBuffSrc = ability != null ? ability.buff_src : null;

		if (buffTarget != null)
		{
			buffTarget.SetActive(true);
		}

		// With no buff source, the icon is neither changed nor enabled here.
		if (abilityIcon != null && !string.IsNullOrEmpty(abilityBuffSrc))
		{
			abilityIcon.sprite = SpriteManager.Instance.GetImage(abilityBuffSrc);
			abilityIcon.enabled = true;
		}
	}

	public void ClearAbilityHighlight()
	{
		isAbilityHighlighted = false;
		abilityBuffSrc = null;

		if (buffTarget != null)
		{
			buffTarget.SetActive(false);
		}

		if (abilityIcon != null)
		{
			// The sprite stays assigned, and the next DoAbilityHighlight with a source replaces
			// it.
			abilityIcon.enabled = false;
		}
	}

	public void DoElementHighlight(ElementalTypes element)
	{
		isElementHighlighted = true;
		highlightedElement = element;

		if (elementSprite != null)
		{
			elementSprite.color = ElementalManager.GetElementColor(element);
			elementSprite.enabled = true;
		}
	}

	public void ClearElementHighlight()
	{
		isElementHighlighted = false;
		highlightedElement = ElementalTypes.None;

		if (elementSprite != null)
		{
			elementSprite.enabled = false;
		}
	}

	public void DoLockAsTarget()
	{
		isLockedAsTarget = true;

		if (lockTargetEffect != null)
		{
			lockTargetEffect.SetActive(true);
		}
	}

	public void UnlockTarget()
	{
		isLockedAsTarget = false;

		if (lockTargetEffect != null)
		{
			lockTargetEffect.SetActive(false);
		}
	}

	/// <summary>
	/// A spanned slot is covered by a unit whose main slot is another one.
	/// </summary>
	public void SetSpan(bool span)
	{
		isSpanned = span;

		if (spanEffect != null)
		{
			// The effect follows the flag both ways, so SetSpan(false) also hides it.
			spanEffect.SetActive(span);
		}
	}

	public void SetVisible(bool visible)
	{
		isVisible = visible;

		if (slotSprite != null)
		{
			// Only the base slot sprite follows visibility: highlight, element and icon renderers
			// and the effect objects keep their own state.
			slotSprite.enabled = visible;
		}
	}
}
