/*
 * Fills the ability block's icon and three texts from a view object, and deactivates the block
 * instead when it gets null.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentAbilityView : MonoBehaviour
{
	public Image abilityIcon;
	public Text abilityName;
	public Text abilityTitle;
	public Text abilityDescription;

	private void HideAbilityBlock ()
	{
		gameObject.SetActive (false);
	}

	public void SetAbility (EquipmentAbilityViewVO ability)
	{
		if (ability == null) {
			HideAbilityBlock ();
			return;
		}
		// The icon is loaded through SpriteManager using the ability's source key.
		abilityIcon.sprite = SpriteManager.Instance.GetImage (ability.abilitySrc, true);
		abilityName.text = ability.abilityName;
		abilityTitle.text = ability.abilityTitle;
		abilityDescription.text = ability.abilityDescription;
	}
}
