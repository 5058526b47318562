/*
 * Fills the equipment dialog's head from the piece stored by Init: a fresh card that can't be
 * tapped, the name, the level against the maximum, and a line for the wearer. Init must run before
 * UpdateInfo, because UpdateInfo reads the stored piece.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Head of the equipment dialog: the item's card, name, level and the hero who wears it.
/// </summary>
public class EquipmentDialogInfoController : MonoBehaviour
{
    public GameObject iconContainer;
    public Text nameText;
    public Text levelText;
    public Text equippedByText;

    PlayerEquipmentRO equipment;

    public void Init(PlayerEquipmentRO equipment)
    {
        this.equipment = equipment;
    }

    public void UpdateInfo()
    {
        // Clearing the container first keeps repeated updates from stacking cards.
        Util.EraseList(iconContainer.transform);
        EquipmentButton icon = EquipmentButton.CreateObject(iconContainer);
        icon.SetItem(equipment);
        icon.button.interactable = false;

        nameText.text = equipment.equipmentInfo.Name;
        levelText.text = string.Format(Util.GetWord("level_of_max", "Level {0} / {1}"), equipment.Level, equipment.itemInfo.max_level);

        PlayerCharacterRO wearer = equipment.PlayerCharacter;
        // The wearer line is hidden when no hero wears the piece.
        equippedByText.gameObject.SetActive(wearer != null);
        if (wearer != null)
        {
            equippedByText.text = string.Format(Util.GetWord("equipped_by", "Equipped by {0}"), wearer.characterInfo.Name);
        }
    }
}
