/// <summary>
/// Evolve scene of an equipment piece, shown over everything after the backend evolved it.
/// </summary>
public class EvolveEquipmentSceneController : EvolveItemSceneController<PlayerEquipmentRO>
{
    public static string scenePrefabName = "EvolveEquipmentScene";
    public static string environmentPrefabName = "EvolveEquipmentEnvironment";

    /// <param name="equipment">the piece before evolving (a copy)</param>
    public static EvolveEquipmentSceneController Init(PlayerEquipmentRO equipment)
    {
        EvolveEquipmentSceneController scene = Util.CreatePrefab<EvolveEquipmentSceneController>(scenePrefabName);
        scene.environment = Util.CreatePrefab<EvolveEquipmentEnvironmentController>(environmentPrefabName);
        scene.SetupScene(equipment);
        return scene;
    }

    public override void SetupScene(PlayerEquipmentRO targetItem)
    {
        base.SetupScene(targetItem);
        itemNameText.text = evolveItem.equipmentInfo.Name;
        environment.SetupEnvironment(targetItem, evolveItem);
    }
}
