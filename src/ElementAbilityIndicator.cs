/*
 * Shows the sprite of a unit's element ability under that unit. Init takes the unit, shows the
 * sprite when the unit is set up, and hides it on death. It stays off while the tutorial disables
 * blasts or when the unit has no ability.
 */
using UnityEngine;

/// <summary>
/// Shows the area sprite of a unit's element ability under the unit while blasts are allowed and
/// the unit lives.
/// </summary>
public class ElementAbilityIndicator : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;

	private GameplayManager gameplay;
	private BaseCharacterUnit unit;
	private bool isEnemy;

	public bool IsEnemy
	{
		get { return isEnemy; }
	}

	public void Init(GameplayManager gameplay, BaseCharacterUnit unit, bool isEnemy)
	{
		this.gameplay = gameplay;
		this.unit = unit;
		this.isEnemy = isEnemy;

		if (spriteRenderer != null && unit.ElementAbility != null)
		{
			spriteRenderer.sprite = unit.ElementAbility.AOESprite;
		}

		// The handler is removed in OnDestroy, so the dead unit keeps no reference to a destroyed
		// indicator.
		unit.OnDead += OnUnitDead;
		UpdateVisibility();
	}

	void OnDestroy()
	{
		if (unit != null)
		{
			unit.OnDead -= OnUnitDead;
		}
	}

	void OnUnitDead(BaseCharacterUnit sender)
	{
		UpdateVisibility();
	}

	public void UpdateVisibility()
	{
		if (spriteRenderer == null)
		{
			return;
		}

		// The tutorial flag is read only when UpdateVisibility runs, so a change to it shows only
		// on the next call.
		bool blastDisabled = gameplay != null && gameplay.tutorialController != null && gameplay.tutorialController.disableBlast;
		spriteRenderer.enabled = unit != null && unit.ElementAbility != null && !unit.IsDead && !blastDisabled;
	}
}
