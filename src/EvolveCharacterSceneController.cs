/// <summary>
/// Evolve scene of a hero, shown over everything after the backend evolved it.
/// </summary>
public class EvolveCharacterSceneController : EvolveItemSceneController<PlayerCharacterRO>
{
    public static string scenePrefabName = "EvolveCharacterScene";
    public static string environmentPrefabName = "EvolveCharacterEnvironment";

    /// <param name="character">the hero before evolving (a copy)</param>
    public static EvolveCharacterSceneController Init(PlayerCharacterRO character)
    {
        EvolveCharacterSceneController scene = Util.CreatePrefab<EvolveCharacterSceneController>(scenePrefabName);
        scene.environment = Util.CreatePrefab<EvolveCharacterEnvironmentController>(environmentPrefabName);
        scene.SetupScene(character);
        return scene;
    }

    public override void SetupScene(PlayerCharacterRO targetItem)
    {
        base.SetupScene(targetItem);
        itemNameText.text = evolveItem.characterInfo.Name;
        environment.SetupEnvironment(targetItem, evolveItem);
    }
}
