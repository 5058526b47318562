/*
 * Button for one material that an evolution needs. SetMaterial stores the item id and the material
 * requirement, redraws the button, and rebinds its click to ShowDroppableEvents. UpdateGraphic
 * shows the material icon, or an empty sprite and blank text when no material is set. UpdateAmount
 * writes collected/required, coloured by whether the requirement is met.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvolveMaterialButton : ImageDialogButton {
    public Text amountText;
    public Color enoughAmountTextColor;
    public Color notEnoughAmountTextColor;

    public MaterialRequireVO Item { get { return item; } }

    private string itemInfoId;
    private MaterialRequireVO item;

    public static EvolveMaterialButton CreateObject(GameObject parent)
    {
        prefabName = "EvolveMaterialButton";
        return CreateButton<EvolveMaterialButton>(parent);
    }

    public void SetMaterial(string itemInfoId, MaterialRequireVO item)
    {
        this.itemInfoId = itemInfoId;
        this.item = item;

        UpdateGraphic();
        
        // Clearing listeners first means a reused button keeps a single click handler.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(ShowDroppableEvents);
    }

    public void UpdateGraphic()
    {
        if (Item == null)
        {
            image.sprite = SpriteManager.Instance.EmptySprite;
            amountText.text = string.Empty;
            return;
        }

        // When the material info is missing, the previous sprite stays and only an error is
        // logged; the amount is still updated.
        if (Item.MaterialInfo != null)
        {
            image.sprite = Item.MaterialInfo.Icon;
        }
        else
        {
            ConsoleLog.LogError("Material item Id: " + Item.id + " was not found");
        }

        UpdateAmount();
    }

    /// <summary>
    /// Needs a non-null Item, and UpdateGraphic calls it only after its null check. Example: 3
    /// collected of amt 5 writes "3/5" in the not-enough colour, while 5 or more keeps the enough
    /// colour set first.
    /// </summary>
    public void UpdateAmount()
    {
        int collectedAmount = EvolveItemService.CountCollectedMaterials(itemInfoId, Item);
        amountText.text = collectedAmount + "/" + Item.amt;
        amountText.color = enoughAmountTextColor;

        if (collectedAmount < Item.amt)
        {
            amountText.color = notEnoughAmountTextColor;
        }
    }

    public void ShowDroppableEvents()
    {
        // Does nothing when no material or no material info is set.
        if (item != null && item.MaterialInfo != null)
        {
            // Reads MaterialInfo only when it was found, like UpdateGraphic.
            ConsoleLog.Log("Showing droppable events: " + item.MaterialInfo.droppable_in_events);

            EquipmentDroppableEventsDialog dialog = EquipmentDroppableEventsDialog.Init(item.MaterialInfo);
            dialog.Show();
        }
    }
}
