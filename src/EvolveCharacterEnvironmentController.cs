/*
 * Builds the hero's model for the evolve stage, puts it under itemContainer and starts its
 * standing pose when the model has a UI animation component.
 */
using UnityEngine;

/// <summary>
/// Evolve stage of a hero: its 3D model stands in the middle.
/// </summary>
public class EvolveCharacterEnvironmentController : EvolveItemEnvironmentController<PlayerCharacterRO>
{
    protected override GameObject CreateItemModel(PlayerCharacterRO item)
    {
        GameObject model = Singleton<ModelManager>.Instance.CreateModel(null, item.characterInfo.src);
        if (model == null)
        {
            return null;
        }
        // Passing false keeps the model's local position, rotation and scale rather than its world
        // ones.
        model.transform.SetParent(itemContainer.transform, false);
        CharacterUIAnimationController animationController = model.GetComponent<CharacterUIAnimationController>();
        if (animationController != null)
        {
            animationController.PlayStanding();
        }
        return model;
    }
}
