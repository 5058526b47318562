using UnityEngine;

/// <summary>
/// Evolve stage of an equipment piece: its model is placed the way its item type is shown.
/// </summary>
public class EvolveEquipmentEnvironmentController : EvolveItemEnvironmentController<PlayerEquipmentRO>
{
    public EquipmentSceneVariationController variationController;

    protected override GameObject CreateItemModel(PlayerEquipmentRO item)
    {
        GameObject model = Singleton<ModelManager>.Instance.CreateModel(null, item.itemInfo.src);
        if (model == null)
        {
            return null;
        }
        model.transform.SetParent(itemContainer.transform, false);
        if (variationController != null)
        {
            variationController.itemType = item.equipmentInfo.item_type;
            variationController.equipmentObject = model;
        }
        return model;
    }
}
