/*
 * Inventory slot for a piece of equipment that adds a background colored by rarity, a
 * character-class icon and an equipped marker on top of the shared slot drawing. UpdateGraphic
 * runs the base drawing and then, unless the slot is invisible, picks the background from the
 * rarity, sets the equipment and class icons, and asks InventoryService whether a character wears
 * this equipment. SetAsScroll hides the item behind a scroll sprite and Reveal shows it again.
 * CreateObject sets the shared prefab name before creating the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentButton : InventoryEntryButton
{
	/// <summary>
	/// prefabName is a static shared by every caller, so it is set immediately before each
	/// CreateButton call.
	/// </summary>
	public static EquipmentButton CreateObject(GameObject parent)
	{
		SimpleDialogButton.prefabName = "EquipmentButton";
		return SimpleDialogButton.CreateButton<EquipmentButton>(parent);
	}

	public Image equipIcon;
	public Image equipmentBackgroundImage;
	public Image equipmentTypeIcon;
	public Sprite equipmentBackgroundSprite;
	public Sprite equipmentRareBackgroundSprite;
	public Sprite equipmentVeryRareBackgroundSprite;
	public Sprite equipmentLegendaryBackgroundSprite;
	public Sprite equipmentUniqueBackgroundSprite;

	public bool hideEquipmentTypeIcon;

	/// <summary>
	/// The as cast gives null when the slot's item is not equipment; Item itself must already be
	/// set.
	/// </summary>
	public PlayerEquipmentRO Equipment
	{
		get { return Item.item as PlayerEquipmentRO; }
	}

	public override void SetAsScroll()
	{
		amount.enabled = false;
		image.enabled = false;
		equipmentBackgroundImage.enabled = false;
		equipmentTypeIcon.enabled = false;
		slotBG.sprite = SpriteManager.Instance.GetImage("common_scroll", true);
	}

	public override void Reveal()
	{
		amount.enabled = true;
		image.enabled = true;
		equipmentBackgroundImage.enabled = true;
		// The class icon comes back only when it is not configured to stay hidden.
		if (!hideEquipmentTypeIcon)
		{
			equipmentTypeIcon.enabled = true;
		}
		slotBG.sprite = SpriteManager.Instance.GetImage("CardSlot", true);
	}

	public override void UpdateGraphic()
	{
		base.UpdateGraphic();
		if (isButtonInvisible)
		{
			return;
		}
		SetEquipBackgroundImage();
		// Reads Equipment directly, so a visible slot needs an Item that holds a
		// PlayerEquipmentRO.
		image.sprite = Equipment.equipmentInfo.Icon;
		if (!hideEquipmentTypeIcon)
		{
			equipmentTypeIcon.sprite = Equipment.equipmentInfo.RequireCharacterClassSprite;
		}
		equipmentTypeIcon.enabled = !hideEquipmentTypeIcon;

		UpdateIsEquipIcon();
	}

	protected override void UpdateButtonVisibility()
	{
		base.UpdateButtonVisibility();
		if (isButtonInvisible)
		{
			if (equipmentBackgroundImage.gameObject.activeSelf)
			{
				equipmentBackgroundImage.gameObject.SetActive(false);
			}
		}
		else
		{
			if (!equipmentBackgroundImage.gameObject.activeSelf)
			{
				equipmentBackgroundImage.gameObject.SetActive(true);
			}
		}
	}

	private void UpdateIsEquipIcon()
	{
		// The equipped marker shows whenever InventoryService finds a character for this
		// equipment.
		PlayerCharacterRO playerChar = CSharpSingleton<InventoryService>.Instance.GetPlayerCharacterByEquipment(Equipment);
		bool isEqip = playerChar != null;
		if (equipIcon.gameObject.activeSelf != isEqip)
		{
			equipIcon.gameObject.SetActive(isEqip);
		}
	}

	/// <summary>
	/// Any rarity without its own case falls back to the normal background sprite.
	/// </summary>
	public void SetEquipBackgroundImage()
	{
		switch (Equipment.equipmentInfo.rarity)
		{
			case EquipmentInfoVO.ItemRarity.Normal:
				equipmentBackgroundImage.sprite = equipmentBackgroundSprite;
				break;
			case EquipmentInfoVO.ItemRarity.Rare:
				equipmentBackgroundImage.sprite = equipmentRareBackgroundSprite;
				break;
			case EquipmentInfoVO.ItemRarity.Veryrare:
				equipmentBackgroundImage.sprite = equipmentVeryRareBackgroundSprite;
				break;
			case EquipmentInfoVO.ItemRarity.Legendary:
				equipmentBackgroundImage.sprite = equipmentLegendaryBackgroundSprite;
				break;
			case EquipmentInfoVO.ItemRarity.Unique:
				equipmentBackgroundImage.sprite = equipmentUniqueBackgroundSprite;
				break;
			default:
				equipmentBackgroundImage.sprite = equipmentBackgroundSprite;
				break;
		}
	}
}
