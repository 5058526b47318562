/*
 * Builds gameplay units from prefabs. For a player character or an opponent it instantiates the
 * model and attaches a fixed set of behaviour components. It also adds health bars, buff icons,
 * elemental indicators, trails and slash effects, registering their sprites with the unit's
 * RendererController. Chest creation picks a static chest model by reward type and points it at
 * one of three screen targets. The private Add helpers are shared by both unit builders and expect
 * the unit component to be initialised first, because they read its element, ability or transform.
 * Each created unit is registered with scoring last, once it is fully set up.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitFactory : MonoBehaviour
{
    public GameplayManager gameplayManager;
    public GameplayUIController uiController;
    public EffectController effectController;
    public HealthBarController bossHealthBar;
    public GameplayScoring scoring;
    public ChestDropController dropController;

    /// <summary>
    /// Fly-to-screen targets for chests: both boss chest types use bossChestTarget, both normal
    /// chest types use normalChestTarget, and every other chest type falls through to
    /// valueChestTarget.
    /// </summary>
    public GameObject bossChestTarget;
    public GameObject normalChestTarget;
    public GameObject valueChestTarget;

    public GameplaySoundController gameplaySoundController;
    public AbilityController abilityController;
    public CastAbilityView castAbilityView;
    public SpecialAttackSceneController specialAttackSceneController;

    public WavesController wavesController;
    public GameObject opponentPrefab;
    public GroundCrackingEffect groundCrackingPrefab;
    public GameObject projectileContainer;
    public HealthBarController healthbarPrefab;
    public BuffIconController buffIconConrollerPrefab;
    /// <summary>
    /// Bosses do not get a per-unit buff icon object; they drive this shared controller, just as
    /// they drive bossHealthBar instead of a per-unit bar.
    /// </summary>
    public BuffIconController bossBuffIconController;

    public ElementalCircleEffect elementalFxPrefab;
    /// <summary>
    /// Searched in order by GetElementTrailPrefab; the first entry whose element matches is used,
    /// and an element with no entry gets no trail at all.
    /// </summary>
    public ElementTrail[] trailPrefabs;
    public ElementAbilityIndicator elementAbilityPrefab;
    public HelperIconIndicator helperIconPrefab;
    public BerserkIndicator berserkPrefab;
    public WarCryIndicator warCryPrefab;

    public GameObject animatedChestPrefab;
    /// <summary>
    /// Matched against the reward's chestType in CreateChestUnit; the first matching entry is the
    /// one instantiated.
    /// </summary>
    public ChestPrefab[] staticChestPrefabs;
    public GameObject chestContainer;

    public SelfDestroy pickupFxPrefabs;
    public GameObject helperFX;

	/// <summary>
	/// Boss aura per element: Fire uses FXBossFire, Water uses FXBossWater, Wood uses FXBossWind;
	/// bosses of any other element get no aura.
	/// </summary>
	public GameObject FXBossFire;
	public GameObject FXBossWater;
	public GameObject FXBossWind;
	public GraveEffectController graveEffectController;
	public GameObject FxHealUponDeath;

	/// <summary>
	/// Multiplies each unit's local scale at the end of creation, after the health bar and buff
	/// icons have read the model's Y scale.
	/// </summary>
	private float characterUnitScale = 1.0f;
	/// <summary>
	/// Prefab name loaded when PrefabManager has no prefab for an opponent's own model name.
	/// </summary>
	public string defaultModelSrc = "Samurai_General001_LV1";

	[Header("Slash effect")]
	public GameObject frontSlashFX;
	public GameObject leftToRightSlashFX;
	public GameObject rightToLeftSlashFX;
	public GameObject impactSlashFX;

    /// <summary>
    /// Player units use the instantiated model itself as the unit root; the PlayerCharacterUnit and
    /// all other components are added directly to it. PlayerCharacterUnit.Init runs before the
    /// feedback, indicator, trail and PROC helpers, which read the unit's element and ability.
    /// InitResolver is only called after UnitFightResolver has been added.
    /// </summary>
    public PlayerCharacterUnit CreatePlayerUnit(PlayerCharacterRO character, TeamController teamController)
    {
		// The prefab name is the character's src plus "_gameplay"; for example, a src of "Hero"
		// loads the prefab registered as "Hero_gameplay".
		string characterModel = character.characterInfo.src + "_gameplay";
		GameObject characterUnitObject = (GameObject)Instantiate(Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(characterModel));

        RendererController rendererController = characterUnitObject.GetComponent<RendererController>();

        // Stays null when the model has no child named "shadow"; DestroyOnDead then receives null
        // as its shadow.
        GameObject shadowPrefab = null;
		// fetch shadow prefab
		if (characterUnitObject.transform.childCount > 0)
        {
			Transform shadowTransform = characterUnitObject.transform.FindChild("shadow");
            if (shadowTransform != null)
            {
                shadowPrefab = shadowTransform.gameObject;
            }
        }

		// init all effect
		BaseElementAbility elementAbility = GetElementAbility (character.characterInfo.ElementAbility);

		List<PlayerAbilityClusterRO> playerAbilityClusters = new List<PlayerAbilityClusterRO>();

		// With character info and equipment slots, the ability list comes from the slot service.
		// Otherwise it is built only from the character info's own ability list.
		if (character.characterInfo != null && character.equipmentSlots != null) {
			playerAbilityClusters = ApiHandleService<AbilitySlotService>.Instance.GetAvailableCharacterAbilities (character);
		} else {
			playerAbilityClusters = PlayerAbilityClusterRO.GetPlayerAbilities (character.characterInfo.Abilities, PlayerAbilityClusterRO.SourceType.Character, null, character);
        }

        PlayerCharacterUnit characterUnit = characterUnitObject.AddComponent<PlayerCharacterUnit>();
        characterUnit.Init(character.TotalStats, character.characterInfo, character.characterInfo.elemental, playerAbilityClusters, null, elementAbility, teamController, character.IUID, rendererController, abilityController, castAbilityView, specialAttackSceneController);

        // add character feedback component		
		Animator animator = null;
		if (characterUnitObject != null) {
			animator = characterUnitObject.GetComponent<Animator> ();
		}

        // A UnitAttackFeedback already on the model is reused so its prefab settings are kept; one
        // is only added when the model has none.
        UnitAttackFeedback characterAttack = null;
		if (characterUnitObject != null) {
			characterAttack = characterUnitObject.GetComponent<UnitAttackFeedback> ();
        }
        if (characterAttack == null)
        {
			characterAttack = characterUnitObject.AddComponent<UnitAttackFeedback>();
        }
        characterAttack.Init(animator, characterUnit);

		// This collection feedback is passed to AddActionTrail below, so it shares the attack's
		// trail.
		UnitCollectionFeedback collectAction = characterUnitObject.AddComponent<UnitCollectionFeedback>();
		UnitAnimationController animationController = characterUnitObject.GetComponent<UnitAnimationController>();
		// Player units pass no animator or feedbacks here, unlike opponents, which pass their
		// animator and model feedback components.
		animationController.Init (null, null, null, null, null);

		// add healthbar
		GameObject healthBarInstance = (GameObject)Instantiate (healthbarPrefab.gameObject);
		// After parenting, the bar is zeroed locally so it starts at the unit origin. Init then
		// positions it using the model's Y scale.
		healthBarInstance.transform.SetParent (characterUnitObject.transform, true);
		healthBarInstance.transform.localPosition = Vector3.zero;

        HealthBarController healthbarController = healthBarInstance.GetComponent<HealthBarController>();
        healthbarController.Init(characterUnit, characterUnitObject.transform.localScale.y);

        // The three health bar sprites are handed to the unit's renderer controller so it manages
        // them together with the model.
        if (rendererController != null)
        {
            rendererController.AddRenderer(healthbarController.healthBarBack);
            rendererController.AddRenderer(healthbarController.colorSprite);
            rendererController.AddRenderer(healthbarController.healthBarFront);
        }

        //create elemental fx
        AddElementAbilityIndicator(characterUnit, rendererController);

		// add coop feedback component
		if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable ()) {
            AddCoopFeedbackObject(characterUnit);
        }

		// The trail is chosen by the unit's element after Init, and one trail instance is shared
		// by the attack and collection feedbacks.
		AddActionTrail (characterUnitObject, characterUnit.Element, characterAttack, collectAction);

		characterUnitObject.AddComponent<UnitEffectController> ();

		characterUnitObject.AddComponent<ElementalComboAuraEffect> ();
		characterUnitObject.AddComponent<DamageTakenEffect> ();

        // The slash effect follows the character's slash_animation; a value outside the four
        // handled cases leaves the attack feedback without a slash.
        AddSlashEffect(characterAttack, character.characterInfo.slash_animation, characterUnitObject);

        // The PROC controller receives the health bar's HPBar object and the effect controller's
        // block attack prefab.
        AddPROCEffect(characterUnit, healthbarController.HPBar);

        UnitCollectingController collectingController = characterUnitObject.AddComponent<UnitCollectingController>();

        collectingController.Init(pickupFxPrefabs, effectController.transform);

		characterUnitObject.AddComponent<UnitObstructedController> ();

		UnitFightResolver unitFightResolver = characterUnitObject.AddComponent<UnitFightResolver>();
		unitFightResolver.Init (pickupFxPrefabs, effectController.transform);

        // Runs after UnitFightResolver is attached in the lines above.
        characterUnit.InitResolver();

        // Player units get an ElementalAttackModifier, whereas opponents get a
        // BerserkAttackModifier.
        characterUnit.AddElementAbilityModifier(new ElementalAttackModifier());

		characterUnit.transform.localScale *= characterUnitScale;

		// Gets the shadow object found earlier, which may be null.
		DestroyOnDead deadHandler = characterUnitObject.AddComponent<DestroyOnDead> ();
		deadHandler.Init (characterUnit, shadowPrefab);

		if (characterUnitObject != null) {
			DissolveEffect dissolveEffect = characterUnitObject.GetComponent<DissolveEffect> ();
			// Registers the model's DissolveEffect, if any, with the effect controller for this
			// unit.
			effectController.RegisterEffect (characterUnit, dissolveEffect);
		}

        if (character.isHelper)
        {
            // Only units built from a helper character get the helper icon above them.
            AddHelperIconIndicator(characterUnit);
        }

        // Registration comes last so scoring receives a unit whose components are all attached.
        scoring.Register(characterUnit);

        return characterUnit;
    }

	/// <summary>
	/// Opponents get a fresh opponentPrefab root with the model instantiated as a child, unlike
	/// players, whose model is the root. A NormalOpponent becomes an OpponentUnit with its own
	/// health bar and buff icons. Any other type becomes a BossUnit with an element aura and uses
	/// the shared boss health bar and buff icons. When minionLeader is given, the new unit is added
	/// to its minions.
	/// </summary>
	public OpponentUnit CreateOpponentUnit(OpponentCharacter character, UnitInfoVO unitInfo, ElementalTypes unitElement, OpponentUnit minionLeader = null) {		
		GameObject opponentObject = (GameObject)Instantiate (opponentPrefab);

		// find and set 3D model
		GameObject shadowPrefab = null;
		GameObject unitPrefabInstance = null;
        // Model loading is skipped in bot play, leaving unitPrefabInstance and shadowPrefab null.
        if (!TestGameplay.IsBotPlay)
        {
            string unitPrefab = character.enemyInfoVO.src + "_gameplay";
            ConsoleLog.Log("creating " + unitPrefab);
            UnityEngine.Object prefabReference = Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(unitPrefab);
            // A missing model is logged and replaced by the defaultModelSrc prefab, so the
            // opponent still gets a body.
            if (prefabReference == null)
            {
                ConsoleLog.LogError("CreateOpponentUnit::PrefabNotFound:" + character.enemyInfoVO.src);
                prefabReference = Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(defaultModelSrc);
            }
            unitPrefabInstance = Instantiate(prefabReference) as GameObject;
            // Passing false keeps the model's local position, rotation and scale relative to the
            // new root.
            unitPrefabInstance.transform.SetParent(opponentObject.transform, false);

            // fetch shadow prefab
            if (unitPrefabInstance.transform.childCount > 0)
            {
                Transform shadowTransform = unitPrefabInstance.transform.FindChild("shadow");
                if (shadowTransform != null)
                {
                    shadowPrefab = shadowTransform.gameObject;
                }
            }
        }

		RendererController rendererController = unitPrefabInstance != null ? unitPrefabInstance.GetComponent<RendererController> () : null;

		OpponentUnit unitController = null;
		// Every type other than NormalOpponent takes the boss branch here.
		if (unitInfo.type == UnitTypeEnum.NormalOpponent) {
			unitController = opponentObject.AddComponent<OpponentUnit> ();
		} else {
			unitController = opponentObject.AddComponent<BossUnit> ();

			AddBossElementEffect (unitController, unitElement);
		}

		// associate unit with minion leader
		if (minionLeader != null) {
			minionLeader.AddMinion (unitController);
		}

		// ActionPattern is read from the opponent root prefab, not from the model.
		unitController.actionPattern = opponentObject.GetComponent<ActionPattern> ();
		
		Animator animator = null;
		if (unitPrefabInstance != null) {
			animator = unitPrefabInstance.GetComponent<Animator> ();
		}

        UnitAttackFeedback attackFeedback = null;
		if (unitPrefabInstance != null) {
			attackFeedback = unitPrefabInstance.GetComponent<UnitAttackFeedback> ();
        }
        if (attackFeedback == null)
        {
            // A fallback feedback is added to the root object, because the model did not carry
            // one.
            attackFeedback = opponentObject.AddComponent<UnitAttackFeedback>();
		}
        attackFeedback.Init(animator, unitController);

		// Only BossOpponent gets the fall-from-above entrance, with a ground cracking effect
		// parented under the root.
		if (unitInfo.type == UnitTypeEnum.BossOpponent) {
			GroundCrackingEffect groundCrackingEffect = Util.CreatePrefab<GroundCrackingEffect>(groundCrackingPrefab, opponentObject.transform, false);
			opponentObject.AddComponent<UnitFallFromAbove>().Init(gameplayManager, groundCrackingEffect);
		}

		UnitCastSpellFeedback castSpellFeedback = null;

		if (unitPrefabInstance != null) {
			castSpellFeedback = unitPrefabInstance.GetComponent<UnitCastSpellFeedback> ();
		}

		if (castSpellFeedback != null) {
			// Spell feedback on the model is initialised with the animator only, without a unit.
			castSpellFeedback.Init (animator, null);
		}

		BaseUnitDieFeedback dieFeedback = null;

		if (unitPrefabInstance != null) {
			dieFeedback = unitPrefabInstance.GetComponent<BaseUnitDieFeedback> ();
		}

		BaseUnitCastFeedback unitCastFeedback = null;

		if (unitPrefabInstance != null) {
			unitCastFeedback = unitPrefabInstance.GetComponent<BaseUnitCastFeedback> ();
		}

		BuffIconController buffIconController = null;

		//active and passive unit abilities
        BaseElementAbility elementAbility = GetElementAbility(character.enemyInfoVO.ElementAbility);
		List<PlayerAbilityClusterRO> abilities = new List<PlayerAbilityClusterRO> ();
		// Abilities from unitInfo are first stored on the character and then turned into ability
		// clusters, with no player character passed.
		character.SetAbilities (unitInfo.abilities);
		abilities = PlayerAbilityClusterRO.GetPlayerAbilities (character.Abilities, PlayerAbilityClusterRO.SourceType.Character, null, null);

        unitController.Init(character, unitInfo, unitElement, wavesController, elementAbility, rendererController, abilityController, castAbilityView, specialAttackSceneController, abilities);

		// The tribe checks come after Init and read OpponentTribe from the initialised unit.
		// Minotaur attack feedback turns on slow motion and sky dive, and Skeleton units get
		// UnitSpawnFromGround.
		if (unitController.OpponentTribe == EnemyTribe.Minotaur) {
			attackFeedback.SetSlowMotion (true);
			attackFeedback.SetSkyDive (true);
		} else if (unitController.OpponentTribe == EnemyTribe.Skeleton) {
			opponentObject.AddComponent<UnitSpawnFromGround> ();
		}

		UnitAnimationController animationController = opponentObject.GetComponent<UnitAnimationController>();
		// Unlike player units, the animation controller gets the animator and every model feedback
		// found above; any of them may be null.
		animationController.Init (animator, attackFeedback, castSpellFeedback, dieFeedback, unitCastFeedback);

		opponentObject.AddComponent<MigrationRunner> ();

		AddElementAbilityIndicator (unitController, rendererController, true);
		
		opponentObject.AddComponent<UnitEffectController>();

		// Only the attack feedback gets the trail, because opponents have no collection feedback.
		AddActionTrail (opponentObject, unitController.Element, attackFeedback);

		opponentObject.AddComponent<DamageTakenEffect> ();

		UnitFightResolver unitFightResolver = opponentObject.AddComponent<UnitFightResolver>();
		// Opponent resolvers get the sound controller rather than the pickup effects that player
		// resolvers receive.
		unitFightResolver.SetSoundController (gameplaySoundController);

		unitController.InitResolver ();

		// The death chest spawner is given this factory and the drop controller.
		opponentObject.AddComponent<DeadChestSpawner> ().Init (this, dropController);

        // Opponents always use the Impact slash, whatever their data says.
        AddSlashEffect(attackFeedback, CharacterInfoVO.SlashAnimation.Impact, opponentObject);

		if (unitPrefabInstance != null) {
			DissolveEffect dissolveEffect = unitPrefabInstance.GetComponent<DissolveEffect> ();
			effectController.RegisterEffect (unitController, dissolveEffect);
		}

		DestroyOnDead deadHandler = opponentObject.AddComponent<DestroyOnDead> ();
		deadHandler.Init (unitController, shadowPrefab);

		// Normal opponents get their own buff icon object and health bar under the root. The icons
		// are positioned by the root's Y scale, and every icon sprite is registered with the
		// renderer controller.
		if (unitInfo.type == UnitTypeEnum.NormalOpponent) {
			GameObject buffIconControllerInstance = (GameObject)Instantiate (buffIconConrollerPrefab.gameObject);
			buffIconControllerInstance.transform.SetParent (opponentObject.transform, false);
			buffIconControllerInstance.transform.localPosition = Vector3.zero;

			buffIconController = buffIconControllerInstance.GetComponent<BuffIconController> ();
			buffIconController.SetPosition (opponentObject.transform.localScale.y);
			buffIconController.Init (unitController);

            foreach (BuffIcon icon in buffIconController.buffIcons)
            {
                if (rendererController != null)
                {
                    rendererController.AddRenderer(icon.buffSprite.gameObject);
                }
            }

			GameObject healthBarInstance = (GameObject)Instantiate (healthbarPrefab.gameObject);
			healthBarInstance.transform.SetParent (opponentObject.transform, false);

            HealthBarController healthbarController = healthBarInstance.GetComponent<HealthBarController>();
            healthbarController.Init(unitController, opponentObject.transform.localScale.y);

            AddPROCEffect(unitController, healthbarController.HPBar);

            if (rendererController != null)
            {
                rendererController.AddRenderer(healthbarController.healthBarBack);
                rendererController.AddRenderer(healthbarController.colorSprite);
                rendererController.AddRenderer(healthbarController.healthBarFront);
            }
        }
        else
        {
            // A boss drives the shared HUD health bar, initialised with a scale of 1 instead of
            // the unit's height.
            bossHealthBar.Init(unitController, 1.0f);
            bossBuffIconController.Init(unitController);
        }

		unitController.AddElementAbilityModifier(new BerserkAttackModifier());

		opponentObject.transform.localScale *= characterUnitScale;

		scoring.Register(unitController);

		return unitController;
	}

	/// <summary>
	/// Spawns the animated chest at the given world position, plays the drop sound and places the
	/// static model for the reward's chestType inside staticChestHolder. It then starts the
	/// fly-to-screen motion toward the target for that chest type.
	/// </summary>
	public ChestUnit CreateChestUnit (ChestReward reward, Vector3 position)
	{
		// The chest is created at the default spawn position and then moved. Parenting keeps its
		// world position, so it stays where it dropped inside chestContainer.
		GameObject chestObject = Instantiate (animatedChestPrefab, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
		chestObject.transform.position = position;
		chestObject.transform.SetParent (chestContainer.transform, true);
		// The ChestUnit may sit on a child of the animated prefab, so it is searched in the
		// children.
		ChestUnit chestUnit = chestObject.GetComponentInChildren<ChestUnit> ();
		chestUnit.Init (reward);

		gameplaySoundController.PlayChestDrop ();

		GameObject staticChestPrefabInstance = null;

		// Linear search through staticChestPrefabs; it stops at the first prefab whose chestType
		// equals the reward's.
		for (int i = 0; i < staticChestPrefabs.Length; i++) {
			ChestPrefab staticChestLevelPrefab = staticChestPrefabs[i];
			
			if(staticChestLevelPrefab.chestType == reward.chestType) {
				staticChestPrefabInstance = Instantiate(staticChestLevelPrefab.prefab) as GameObject;

				break;
			}
		}

		// Passing false places the static model at the holder's local origin, keeping its
		// prefab-local transform.
		staticChestPrefabInstance.transform.SetParent (chestUnit.staticChestHolder.transform, false);

		switch (reward.chestType) {
			case ChestTypeEnum.BossCharacterChest:
			case ChestTypeEnum.BossEquipmentChest:
				chestUnit.gameObject.GetComponent<ChestFlyToScreenObject>().Init(staticChestPrefabInstance, bossChestTarget);
				break;
			case ChestTypeEnum.NormalCharacterChest: 
			case ChestTypeEnum.NormalEquipmentChest:
				chestUnit.gameObject.GetComponent<ChestFlyToScreenObject>().Init(staticChestPrefabInstance, normalChestTarget);
				break;
			default:
				chestUnit.gameObject.GetComponent<ChestFlyToScreenObject>().Init(staticChestPrefabInstance, valueChestTarget);
				break;
		}

		return chestUnit;
	}

	/// <summary>
	/// Pickups have no model of their own: each is an object named after its type with a trigger
	/// collider, so a running hero picks it up; the caller places and parents it.
	/// </summary>
	public T CreatePowerupUnit<T>() where T : BasePowerupUnit
	{
		GameObject powerupObject = new GameObject(typeof(T).Name);
		BoxCollider collider = powerupObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;

		T powerupUnit = powerupObject.AddComponent<T>();

		return powerupUnit;
	}

	/// <summary>
	/// Projectiles fly under projectileContainer and strike what their trigger collider meets.
	/// </summary>
	public ProjectileUnit CreateProjectileUnit()
	{
		GameObject projectileObject = new GameObject("ProjectileUnit");
		projectileObject.transform.SetParent(projectileContainer.transform, false);

		BoxCollider collider = projectileObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		projectileObject.AddComponent<Rigidbody>().isKinematic = true;

		return projectileObject.AddComponent<ProjectileUnit>();
	}

	/// <summary>
	/// Instantiates the trail for the element as a child of the unit and hands that same
	/// TrailRenderer to every given feedback. When the element has no trail prefab, nothing is
	/// created and the feedbacks are left untouched.
	/// </summary>
	void AddActionTrail (GameObject characterObject, ElementalTypes element, params BaseUnitFeedback[] feedbacks)
	{
		TrailRenderer trailPrefab = GetElementTrailPrefab(element);
		if (trailPrefab != null)
		{
			GameObject trailRenderObject = (GameObject)Instantiate(trailPrefab.gameObject);
			TrailRenderer trailRender = trailRenderObject.GetComponent<TrailRenderer>();
			trailRenderObject.transform.SetParent(characterObject.transform, false);

            if (feedbacks != null)
            {
                foreach (var feedback in feedbacks)
                {
                    feedback.SetTrail(trailRender);
                }
            }
		}
	}

	/// <summary>
	/// Returns the trail of the first entry matching the element, or null when none matches.
	/// </summary>
	TrailRenderer GetElementTrailPrefab (ElementalTypes element)
	{
		TrailRenderer resultPrefab = null;

		for (int i = 0; i < trailPrefabs.Length; i++) {
			ElementTrail trailPrefab = trailPrefabs [i];
			if (trailPrefab.element == element) {
				resultPrefab = trailPrefab.trail;
				break;
			}
		}

		return resultPrefab;
	}

    /// <summary>
    /// Does nothing for a unit without an element ability. Otherwise the indicator is attached at
    /// the unit origin, told whether the unit is an enemy, stored on the unit and registered with
    /// the renderer controller when there is one.
    /// </summary>
    void AddElementAbilityIndicator(BaseCharacterUnit unit, RendererController rendererController, bool isEnemy = false)
	{
        if (unit.ElementAbility != null)
        {
			
			GameObject elementAbilityIndicatorObject = (GameObject)Instantiate(elementAbilityPrefab.gameObject);
			elementAbilityIndicatorObject.transform.SetParent(unit.transform, true);
			elementAbilityIndicatorObject.transform.localPosition = Vector3.zero;

			ElementAbilityIndicator abilityIndicator = elementAbilityIndicatorObject.GetComponent<ElementAbilityIndicator>();
            abilityIndicator.Init(gameplayManager, unit, isEnemy);
            unit.elementAbilityIndicator = abilityIndicator;

            if (rendererController != null)
            {
                rendererController.AddRenderer(abilityIndicator.spriteRenderer.gameObject);
            }
        }
    }

    /// <summary>
    /// PrefabManager returns a ready instance by name, so this method only parents it and links it
    /// to the unit before calling Init.
    /// </summary>
    void AddCoopFeedbackObject(PlayerCharacterUnit unit)
    {
        GameObject coopFeedbackObject = Singleton<PrefabManager>.Instance.GetPrefabInstanceByName("CoopFeedbackObject");
        coopFeedbackObject.transform.SetParent(unit.transform, false);
        CoopFeedbackObject abilityIndicator = coopFeedbackObject.GetComponent<CoopFeedbackObject>();
        unit.coopFeedback = abilityIndicator;
        unit.coopFeedback.Init(unit);
    }

    /// <summary>
    /// Places a helper icon at the unit origin and initialises it with the gameplay manager and the
    /// unit.
    /// </summary>
    void AddHelperIconIndicator(PlayerCharacterUnit unit)
	{
		GameObject helperIconObject = (GameObject)Instantiate(helperIconPrefab.gameObject);
		helperIconObject.transform.SetParent(unit.transform, true);
		helperIconObject.transform.localPosition = Vector3.zero;

		HelperIconIndicator abilityIndicator = helperIconObject.GetComponent<HelperIconIndicator>();
        abilityIndicator.Init(gameplayManager, unit);
    }

	/// <summary>
	/// Puts an instance of helperFX under the given object, keeping the effect's local transform.
	/// </summary>
	void AddHelperEffect (GameObject helper)
	{
		GameObject helperObject = Instantiate (helperFX);
		helperObject.transform.SetParent (helper.transform, false);
	}

	/// <summary>
	/// Picks the aura prefab by element; the DestroyEffect on the aura is initialised with the unit
	/// it is attached to.
	/// </summary>
	void AddBossElementEffect (OpponentUnit unit, ElementalTypes unitElement)
	{
		// Element boss effect
		GameObject elementEffect = null;

		if (unitElement == ElementalTypes.Fire) {
			elementEffect = Instantiate (FXBossFire);
		} else if (unitElement == ElementalTypes.Water) {
			elementEffect = Instantiate (FXBossWater);
		} else if (unitElement == ElementalTypes.Wood) {
			elementEffect = Instantiate (FXBossWind);
		}

		if (elementEffect != null) {
			elementEffect.transform.SetParent (unit.transform, false);

			DestroyEffect destroyEffect = elementEffect.GetComponent<DestroyEffect> ();
			destroyEffect.Init (unit);
		}
	}

	/// <summary>
	/// Adds a PROC attack controller to the unit, giving it the block attack prefab and the object
	/// passed as unitCollaider.
	/// </summary>
	void AddPROCEffect (BaseCharacterUnit unit, GameObject unitCollaider)
	{
		PROCAttackController procController = unit.gameObject.AddComponent<PROCAttackController> ();
		procController.Init (unit, effectController.blockAttackPrefab, unitCollaider);
	}

	/// <summary>
	/// Maps each of the four slash animation types to its effect prefab, spawned relative to the
	/// given parent; other values initialise nothing.
	/// </summary>
	void AddSlashEffect(UnitAttackFeedback attackFeedback, CharacterInfoVO.SlashAnimation animationType, GameObject parent)
	{
		if(animationType == CharacterInfoVO.SlashAnimation.Front)
		{
			attackFeedback.InitSlash(frontSlashFX, parent);
		}
		else if(animationType == CharacterInfoVO.SlashAnimation.LeftToRight)
		{
			attackFeedback.InitSlash(leftToRightSlashFX, parent);
		}
		else if(animationType == CharacterInfoVO.SlashAnimation.RightToLeft)
		{
			attackFeedback.InitSlash(rightToLeftSlashFX, parent);
		}
		else if(animationType == CharacterInfoVO.SlashAnimation.Impact)
		{
			attackFeedback.InitSlash(impactSlashFX, parent);
		}
	}

    /// <summary>
    /// Wraps the ability data in an ElementAbilityCustom. Null data gives a null ability, which the
    /// indicator helper treats as a unit without one.
    /// </summary>
    BaseElementAbility GetElementAbility(ElementAbilityVO abilityVO)
    {
        BaseElementAbility elementAbility = null;
        
        if (abilityVO != null)
        {
            elementAbility = new ElementAbilityCustom(abilityVO);
        }

        return elementAbility;
    }
}
