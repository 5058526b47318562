/*
 * Runs the gacha reveal scene. Start collects reward characters and then equipments from
 * GachaService into one list, builds the scroll strip in GachaUIController when there is more than
 * one reward, and selects the first reward. UpdateModel then swaps the displayed character model
 * or equipment sprite for the current reward and updates the UI. Each mouse release while the UI
 * is CharacterRevealing advances rewardIndex. Once the reveal has finished, the first release
 * fills the screen and switches to the world map, and only once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GachaSceneController : MonoBehaviour
{
    public GachaUIController gachaUIController;
    public Transform spawnPoint;

    public Renderer platformMesh;

    public Animator platformAnimator;
    public Animator spawnPointAnimator;

    public Camera camera;
	public bool cameraTrackModel;

    public ParticleController particleController;
    public SpriteRenderer equipmentSprite;
    public EquipmentSceneVariationController equipmentSceneVariationController;

    [Header("Events")]
    public UnityEngine.Events.UnityEvent OnSummon;
    public UnityEngine.Events.UnityEvent OnSummonLast;

    private float modelPositionY;
	private float cameraPositionY;

	private Transform modelPelvis;
    private Vector3 cameraPosition;
    private GameObject model;
    private GameObject spiralEffectPrefab;

    private List<PlayerItemRO> rewardItems;
    private PlayerItemRO rewardItem;

    private bool sceneSwitched;
    private int rewardIndex;

    #region Lifecycle
    /// <summary>
    /// The camera's starting position is cached here so ResetCameraPosition can return to it.
    /// </summary>
    private void Start()
    {
        cameraPosition = camera.transform.position;

        //we want to prevent progress from occurring when we return to map.
        ApiHandleService<LevelService>.Instance.PreventProgressOnMap();

        // Characters are added before equipments; this order matches the button order built by
        // SetItemScrolls, which the scroll reveal relies on.
        rewardItems = new List<PlayerItemRO>();

        if (ApiHandleService<GachaService>.Instance.rewardCharacters != null)
        {
            rewardItems.AddRange(ApiHandleService<GachaService>.Instance.rewardCharacters);
        }

        if (ApiHandleService<GachaService>.Instance.rewardEquipments != null)
        {
            rewardItems.AddRange(ApiHandleService<GachaService>.Instance.rewardEquipments);
        }

        // Matches the count test in GachaUIController.UpdateUI, so the strip exists only when that
        // method scrolls it.
        if (rewardItems.Count > 1)
        {
            gachaUIController.SetItemScrolls();
        }

        ShowReward();
    }

    /// <summary>
    /// Restarts both rotate animations from normalized time 0. When rewardIndex is past the end,
    /// the previous reward stays selected.
    /// </summary>
    private void ShowReward()
    {
        platformAnimator.Play("Rotate", -1, 0f);
        spawnPointAnimator.Play("Rotate", -1, 0f);

        if (rewardIndex < rewardItems.Count)
        {
            rewardItem = rewardItems[rewardIndex];
        }
    }

    /// <summary>
    /// Clears the previous model, effect and sprite first. A character shows the platform, spawns
    /// the model and adds its elemental effect; an equipment hides the platform and shows its
    /// sprite instead. With 3 rewards, indices 0 and 1 raise OnSummon and index 2 raises
    /// OnSummonLast.
    /// </summary>
    public void UpdateModel() {
        Destroy(model);
        Destroy(spiralEffectPrefab);
        equipmentSprite.gameObject.SetActive(false);

        PlayerCharacterRO characterRo = rewardItem as PlayerCharacterRO;
        PlayerEquipmentRO equipmentRo = rewardItem as PlayerEquipmentRO;

        if (characterRo != null) {
            platformMesh.enabled = true;
            SummonCharacter(characterRo.characterInfo.src);
            CreateElementalEffect(characterRo.characterInfo.elemental);
            PlaySpawnEffect();
        }

        if (equipmentRo != null) {
            platformMesh.enabled = false;
            equipmentSceneVariationController.itemType = equipmentRo.equipmentInfo.item_type;
            equipmentSprite.sprite = equipmentRo.equipmentInfo.Sprite;
            equipmentSprite.gameObject.SetActive(true);
            PlaySpawnEffect();
        }

        gachaUIController.UpdateUI(rewardItem);

        if (rewardIndex < rewardItems.Count - 1)
        {
            OnSummon.Invoke();
        }
        else
        {
            OnSummonLast.Invoke();
        }
    }
    #endregion

    #region Summon
    /// <summary>
    /// The model is parented at the spawn point's origin. When camera tracking is on, the pelvis
    /// height is read if that child exists, and the camera returns to its cached start.
    /// </summary>
    private void SummonCharacter(string src) {
        model = Spawn3DModel(src);
        model.GetComponent<CharacterUIAnimationController>().PlayUpgrading();
        model.transform.SetParent(spawnPoint, false);
        model.transform.localPosition = Vector3.zero;

		if (cameraTrackModel && model != null) {
            modelPelvis = model.transform.FindChild("Base HumanPelvis");
            if (modelPelvis != null)
            {
                modelPositionY = modelPelvis.localPosition.y;
            }
			
			ResetCameraPosition();
		}
    }

    private void ResetCameraPosition() {
        camera.transform.position = cameraPosition;
    }

    private GameObject Spawn3DModel(string src) {
        return Instantiate(PrefabManager.Instance.GetPrefabReferenceByName(src), Vector3.zero, Quaternion.identity) as GameObject;
    }

    /// <summary>
    /// The effect is parented to the model so it follows it; this needs model from SummonCharacter,
    /// which is why UpdateModel calls it afterwards.
    /// </summary>
    private void CreateElementalEffect(ElementalTypes elemental) {
        GameObject effect = ElementSpritePair.GetElementEffect(elemental, gachaUIController.elementIconSprites);
        spiralEffectPrefab = Instantiate(effect) as GameObject;
        spiralEffectPrefab.transform.SetParent(model.transform, false);
        spiralEffectPrefab.transform.localPosition = Vector3.zero;
    }

    private void PlaySpawnEffect() {
        particleController.StopParticles();
        particleController.PlayParticles();
    }

    /// <summary>
    /// Going past the last reward ends the reveal. Otherwise the next reward is selected, and the
    /// UI controller's running scroll and star coroutines are stopped.
    /// </summary>
    public void NextReward()
    {
        ++rewardIndex;

        if (rewardIndex >= rewardItems.Count)
        {
            gachaUIController.ChangeState(GachaUIController.GachaState.RevealFinished);
        }
        else
        {
            ShowReward();

            gachaUIController.StopAllCoroutines();
        }
    }

    /// <summary>
    /// Mouse release is the single tap input. sceneSwitched keeps further releases from starting a
    /// second scene switch.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            switch (gachaUIController.GetState())
            {
                case GachaUIController.GachaState.CharacterRevealing:
                    NextReward();
                    break;
                default:
                    if (!sceneSwitched)
                    {
                        Singleton<TransitionController>.Instance.FillScreen();
                        SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap, false);
                        sceneSwitched = true;
                    }
                    break;
            }
        }
    }
    #endregion
}
