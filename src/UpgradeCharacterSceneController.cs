/*
 * Upgrade scene of a hero, shown over everything after the backend upgraded it: the consumed
 * materials' cards vanish one by one into the hero, who plays the upgrade animation, then the new
 * level and the success bonus, if any, appear with the button that closes the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCharacterSceneController : MonoBehaviour
{
    /// <summary>
    /// The name CreatePrefab passes to PrefabManager to find the prefab.
    /// </summary>
    public static string scenePrefabName = "UpgradeCharacterScene";

    [Header("Hero")]
    public GameObject modelContainer;
    public Text itemNameText;
    public Text levelText;

    [Header("Materials")]
    public GameObject materialContainer;
    /// <summary>
    /// The delay in seconds before each card hides. For example, 5 materials at 0.2 take 1 second
    /// before the upgrade animation starts.
    /// </summary>
    public float materialInterval = 0.2f;

    [Header("Result")]
    public GameObject resultBlock;
    public Text bonusText;
    public ParticleSystem levelUpParticle;
    public Button hideButton;

    PlayerItemRO targetItem;
    List<PlayerItemRO> materials = new List<PlayerItemRO>();
    /// <summary>
    /// Chooses the experience multiplier and the bonus text shown at the end.
    /// </summary>
    int bonusUpgrade;

    /// <param name="targetItem">the item before upgrading (a copy)</param>
    /// <param name="selectedItems">the consumed materials</param>
    /// <param name="bonusUpgrade">bonus tier the backend rolled: 0 none, 1 great, 2 super success</param>
    public static UpgradeCharacterSceneController Init(PlayerItemRO targetItem, List<SelectableItemTO> selectedItems, int bonusUpgrade)
    {
        UpgradeCharacterSceneController scene = Util.CreatePrefab<UpgradeCharacterSceneController>(scenePrefabName);
        scene.targetItem = targetItem;
        scene.bonusUpgrade = bonusUpgrade;
        foreach (SelectableItemTO selected in selectedItems)
        {
            // Each selection becomes amount entries of the same item. Three of one item give three
            // cards and count three times in the experience sum, while an amount of zero adds
            // nothing.
            for (int i = 0; i < selected.amount; i++)
            {
                scene.materials.Add(selected.item);
            }
        }
        return scene;
    }

    public void PlayScene()
    {
        resultBlock.SetActive(false);
        hideButton.gameObject.SetActive(false);
        // Clearing the listeners first leaves exactly one Hide listener, even if PlayScene runs
        // again.
        hideButton.onClick.RemoveAllListeners();
        hideButton.onClick.AddListener(Hide);

        itemNameText.text = targetItem.itemInfo.Name;
        // Shows the level before the upgrade, taken from the copy passed to Init.
        levelText.text = string.Format(Util.GetWord("level_of_max", "Level {0} / {1}"), targetItem.Level, targetItem.itemInfo.max_level);

        StartCoroutine(PlaySceneRoutine());
    }

    public void Hide()
    {
        // Destroying the object also ends any coroutine still running on it.
        Destroy(gameObject);
    }

    IEnumerator PlaySceneRoutine()
    {
        // This stays null for items that are not characters, or when no model loads, so the
        // upgrade animation is skipped.
        CharacterUIAnimationController heroAnimation = null;
        PlayerCharacterRO character = targetItem as PlayerCharacterRO;
        if (character != null)
        {
            Util.EraseList(modelContainer.transform);
            GameObject model = Singleton<ModelManager>.Instance.Get3DModel(modelContainer, character.characterInfo.src);
            if (model != null)
            {
                heroAnimation = model.GetComponent<CharacterUIAnimationController>();
                heroAnimation.PlayStanding();
            }
        }

        Util.EraseList(materialContainer.transform);
        List<GameObject> materialCards = new List<GameObject>();
        foreach (PlayerItemRO material in materials)
        {
            CharacterButton card = CharacterButton.CreateObject(materialContainer);
            card.SetItem(material);
            materialCards.Add(card.gameObject);
        }

        foreach (GameObject card in materialCards)
        {
            // The wait comes before each hide, so even the first card stays visible for one
            // interval.
            yield return new WaitForSeconds(materialInterval);
            card.SetActive(false);
        }

        if (heroAnimation != null)
        {
            heroAnimation.PlayUpgrading();
        }
        if (levelUpParticle != null)
        {
            levelUpParticle.Play();
        }

        // A bonus multiplies the experience the materials are worth.
        int expWorth = 0;
        foreach (PlayerItemRO material in materials)
        {
            expWorth += UpgradeItemService.CalculateWorthExp(targetItem, material);
        }
        // The floor is taken after multiplying the total. Materials worth 100 and 50 with a
        // multiplier of 1.5 give floor(225) = 225, and a multiplier of 1.25 gives floor(187.5) =
        // 187.
        expWorth = Mathf.FloorToInt(expWorth * GameConfig.Instance.GetFusionBonusMultiplier(bonusUpgrade));
        // The new level is computed locally from the pre-upgrade copy and the adjusted experience.
        PlayerItemRO upgraded = UpgradeItemService.GetUpgradedItem(targetItem, expWorth);
        levelText.text = string.Format(Util.GetWord("level_of_max", "Level {0} / {1}"), upgraded.Level, targetItem.itemInfo.max_level);
        bonusText.gameObject.SetActive(bonusUpgrade > 0);
        // Falls back to "Super success!" for tiers above 1 and to "Great success!" otherwise. With
        // tier 0 the text is set but stays hidden.
        bonusText.text = Util.GetWord("upgrade_bonus_" + bonusUpgrade, bonusUpgrade > 1 ? "Super success!" : "Great success!");
        resultBlock.SetActive(true);
        // The close button appears only now, so the scene can't be closed mid-animation.
        hideButton.gameObject.SetActive(true);
    }
}
