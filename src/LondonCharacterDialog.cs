/*
 * Shows one hero in detail: its 3D model, element and class icons, element ability pattern, stars,
 * stats, level, equipment and ability slots, plus upgrade and evolve buttons that open separate
 * dialogs. Callers use the public Init, which sets the hero and player and, when interactive,
 * attaches tutorial lesson components that point back at this dialog. Showing then enables those
 * lessons, wires the buttons, fills the view and raises data-loaded last. Tutorial code finds the
 * objects it highlights through GetTutorialButton and learns that a lesson step ended through the
 * level-up effect's finish callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LondonCharacterDialog : LondonBaseDarkDialog, ITutorialUIComponent, ITutorialUIWithListenerOfFinishEvent {
	public delegate void TutorialHandler();
	public event TutorialHandler ShowTutorialEvent;
	
	protected event EventHandler OnReadyForTutorial;
	/// <summary>
	/// Subscriptions made through the ITutorialUIComponent interface attach to
	/// dialogEvents.DialogReadyEvent, not to the protected event above; only PlayEvolveEffect
	/// raises that protected event.
	/// </summary>
	event EventHandler ITutorialUIComponent.OnReadyForTutorial {
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}

	private event EventHandler OnFinishTutorial;
	/// <summary>
	/// Interface subscribers are notified by RaiseOnFinishTutorial, which runs when the level-up
	/// effect started by PlayUpgradeEffect reports that it has finished.
	/// </summary>
	event EventHandler ITutorialUIWithListenerOfFinishEvent.OnFinishTutorial {
		add { OnFinishTutorial += value; }
		remove { OnFinishTutorial -= value; }
	}

	/// <summary>
	/// Set by the interactive Init or the inspector; InitTutorials enables the evolve and exit
	/// components without a null check, so those two must be assigned before Showing runs.
	/// </summary>
	public UpgradeCharacterUpgradeButton upgradeTutorialUpgradeButton;
	public UpgradeCharacterEvolveButton upgradeTutorialEvolveButton;
	public UpgradeCharacterExit upgradeTutorialExitButton;
	public ItemDialogStarsController stars;

	[HideInInspector]
	public PlayerRO player;
	
	[HideInInspector]
	public PlayerCharacterRO playerCharacter;
	
	[HideInInspector]
	public string characterSprite;

	public GameObject model;
	public GameObject modelContainer;
	public Image element;
	public Image charClassImage;
	public Text heroName;
	
	public CharacterDialogTabStats tabStats;
	public Text level;
	
	public GameObject elementalPattern;
	public Image elementalPatternIcon;
	public BubbleButton elementalPatternButton;
	public Text elementalPatternText;
	
	public GameObject evolveSection;
	public GameObject upgradeSection;
	public Button upgradeButton;
	public Button evolveButton;
	
	public CharacterSlotsEquipment equipmentContainer;
	public CharacterSlotsAbility abilityContainer;

	public ParticleSystem evolveFx;
	public ElementSpritePair[] elementIconSprites;

	#region additions

	public GameObject upgradePanel;	// switch to disable visibility

	public Text bottomInfo;
	public GameObject bottomMessage;	// switch to bottom panel info visibility
	public MessageBubble bubble;	// inspector assigned

	[HideInInspector]
	public bool canUpgrade;

	[HideInInspector]
	public bool canEvolve;

	public LockItemController lockItemController;
	public Mesh meshToSwap;
	public SkinnedMeshRenderer skinedRenderer;

	/// <summary>
	/// Reads activeInHierarchy, so it returns false while a parent is inactive, even right after
	/// being set to true.
	/// </summary>
	[HideInInspector]
	public bool showUpgradePanel
	{
		get { return upgradePanel.activeInHierarchy; }
		set { upgradePanel.SetActive(value); }
	}

	[HideInInspector]
	public bool showBottomMessage
	{
		get { return bottomMessage.activeInHierarchy; }
		set { bottomMessage.SetActive(value); }
	}

	// Tutorial stuff
	public GameObject GetTutorialButton (string tutorialKey = null)
	{
        // Maps a lesson key to the object it highlights: the first equipment slot, the shared
        // close button for both the close and exit lessons, or the upgrade or evolve button; an
        // unknown or null key yields null.
        if (tutorialKey == ClickEquipmentSlotTutorial.TutorialKey) {
            return equipmentContainer.equipmentSlots[0].gameObject;
        } else if (tutorialKey == CloseCharacterDialogTutorial.TutorialKey ||
			tutorialKey == UpgradeCharacterExit.TutorialKey) {
			return closeButton.gameObject;
		} else if (tutorialKey == UpgradeCharacterUpgradeButton.TutorialKey) {
			return upgradeButton.gameObject;
		} else if (tutorialKey == UpgradeCharacterEvolveButton.TutorialKey) {
			return evolveButton.gameObject;
		}
		return null;
	}

	#endregion

	#region Constructor, Init

	/// <summary>
	/// Loads the "CharacterDialog" content into the dark layout; it is private, so outside callers
	/// go through the overload that also sets the hero.
	/// </summary>
	private static LondonCharacterDialog Init(MainDialogsSet ds) {
		return Init<LondonCharacterDialog>("LondonSimpleDarkDialog", ds, "CharacterDialog");
	}
	public static LondonCharacterDialog Init(MainDialogsSet ds, PlayerCharacterRO playerCharacter, bool interactable = true) {
		LondonCharacterDialog dialog = Init(ds);
	
		// The hero must be set before the dialog shows, because FillCharacter and
		// FillCharacterUpgradeInfo read playerCharacter and its info objects.
		dialog.SetCharacter(playerCharacter);
		dialog.SetPlayer(ApiHandleService<PlayerService>.Instance.player);

		// Non-interactive dialogs, such as the one the hero list opens with false, get no lesson
		// components attached.
		if (interactable) {
			dialog.gameObject.AddComponent<ClickEquipmentSlotTutorial>().lessonObject = dialog;
			// The close lesson is added only while the first-level lesson is still unfinished.
			if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(PlayFirstLevelTutorial.TutorialKey)) {
				dialog.gameObject.AddComponent<CloseCharacterDialogTutorial>().lessonObject = dialog;
			}
			
			dialog.upgradeTutorialUpgradeButton = dialog.gameObject.AddComponent<UpgradeCharacterUpgradeButton>();
			dialog.upgradeTutorialUpgradeButton.lessonObject = dialog;
			dialog.upgradeTutorialEvolveButton = dialog.gameObject.AddComponent<UpgradeCharacterEvolveButton>();
			dialog.upgradeTutorialEvolveButton.lessonObject = dialog;
			dialog.upgradeTutorialExitButton = dialog.gameObject.AddComponent<UpgradeCharacterExit>();
			dialog.upgradeTutorialExitButton.lessonObject = dialog;
		}

		dialog.title.text = Util.GetWord("heroes_button", "Heroes");

		// Panel visibility is set after creation; the preview subclass sets the opposite
		// combination.
		dialog.showUpgradePanel = true;
		dialog.showBottomMessage = false;

		return dialog;
	}
	
	public void SetPlayer(PlayerRO player) {
		this.player = player;
	}

	public virtual void SetCharacter(PlayerCharacterRO character) {
		playerCharacter = character;
		// The sprite comes from itemInfo, while FillCharacter loads the 3D model from
		// characterInfo.src.
		characterSprite = playerCharacter.itemInfo.src;
	}

	#endregion

	#region Dialog Life Cycle

	/// <summary>
	/// Lessons are enabled and buttons wired before the view is filled, and data-loaded is raised
	/// last so listeners see a complete view.
	/// </summary>
	protected override void Showing() {
		base.Showing();
		InitTutorials();
		SetUpgradeButton();
		SetEvolveButton();
		FillCharacter();
		FillSlots();
		dialogEvents.RaiseDataLoadedEvent();
	}

	private void InitTutorials() {
        ClickEquipmentSlotTutorial clickEquipmentSlotTutorial = GetComponent<ClickEquipmentSlotTutorial>();
        CloseCharacterDialogTutorial closeCharacterDialogTutorial = GetComponent<CloseCharacterDialogTutorial>();
        if (clickEquipmentSlotTutorial != null)
        {
            clickEquipmentSlotTutorial.enabled = true;
        }
        if (closeCharacterDialogTutorial != null)
        {
            closeCharacterDialogTutorial.enabled = true;
        }

        // Unlike the two components above, these are not null-checked.
        upgradeTutorialEvolveButton.enabled = true;
        upgradeTutorialExitButton.enabled = true;
	}

	protected override void Shown() {
		base.Shown();
	}
	

	public override void InitializeDialog() {
		// Set before base.InitializeDialog so the base sees it while building the dialog.
		disableQuestionButton = true;
		base.InitializeDialog();

		// Hidden by default; SetElementalPattern turns it back on only when the hero has an
		// element ability.
		elementalPattern.SetActive(false);
        lockItemController.Init(playerCharacter);
        equipmentContainer.Init(this, ApiHandleService<PlayerService>.Instance.player, playerCharacter);
        abilityContainer.Init(this, ApiHandleService<PlayerService>.Instance.player, playerCharacter);
	}
    #endregion

	public void FillSlots() {
		equipmentContainer.UpdateSlots();
		abilityContainer.UpdateSlots();
	}

	public virtual void FillCharacter() {
		// Clears the previous model first, so refilling does not stack several models in the
		// container.
		EraseList(modelContainer.transform);

		heroName.text = playerCharacter.characterInfo.Name;
		// The model can be null, in which case the standing animation is skipped.
		model = Singleton<ModelManager>.Instance.Get3DModel(modelContainer, playerCharacter.characterInfo.src);
        if(model != null)
        {
            model.GetComponent<CharacterUIAnimationController>().PlayStanding();
        }

		SetElement(playerCharacter.characterInfo.elemental);
		
		SetElementalPattern();

		FillCharacterUpgradeInfo();
	}
	
	protected virtual void FillCharacterUpgradeInfo() {
		stars.UpdateStars(playerCharacter.itemInfo, false);
		tabStats.SetStats(playerCharacter);
		// For example, a level 12 hero with max_level 30 shows "Level 12 / 30".
		level.text = "Level " + playerCharacter.Level + " / " + playerCharacter.itemInfo.max_level;

		ShowUpgradeSection(playerCharacter);
		ShowEvolveSection(playerCharacter);
	}
	
	public void SetElementalPattern() {
		charClassImage.sprite = playerCharacter.characterInfo.ClassSprite;

		// Heroes without an element ability keep the pattern hidden.
		if (playerCharacter.characterInfo.ElementAbility == null) return;
		
		elementalPattern.SetActive(true);
		
		Sprite ability = SpriteManager.Instance.GetImage(playerCharacter.characterInfo.ElementAbility.src, true);
		elementalPatternIcon.sprite = ability;
		
		String name = playerCharacter.characterInfo.ElementAbility.Name;
		elementalPatternButton.Init(bubble, name, string.Empty, ability);
		elementalPatternText.text = name;
	}
	
	public void SetElement(ElementalTypes element) {
		this.element.sprite = ElementSpritePair.GetSpriteByElement(element, elementIconSprites);
	}
	
	private void SetUpgradeButton() {
		// The label falls back to an empty string when the word key is missing.
		SetButton(upgradeButton, () => { OpenUpgradeDialog(); }, Util.GetWord("upgrade", string.Empty));
	}
	
	private void SetEvolveButton() {
		SetButton(evolveButton, () => { OpenEvolveDialog(); }, Util.GetWord("evolve", string.Empty));
	}
	
	private void PrepareForEvolveEffect() {
		SetOnShownAction(() => {
			PlayEvolveEffect();
		});
	}

	private void PlayEvolveEffect() {
		evolveFx.Play();
		model.GetComponent<CharacterUIAnimationController>().PlayEvolveOnce();
        if (OnReadyForTutorial != null)
        {
            OnReadyForTutorial(this, null);
        }
		// Clearing the on-shown action makes the effect play once per evolve.
		SetOnShownAction(null);
	}
	
	private void ShowEvolveSection(PlayerCharacterRO playerCharacter)
	{
		// The section needs both max level and a non-empty next_evolution; a hero at max level
		// with no next_evolution keeps canEvolve true but shows no section.
		canEvolve = playerCharacter.isMaxLevel();
		evolveSection.SetActive(!(String.IsNullOrEmpty(playerCharacter.itemInfo.next_evolution)) && canEvolve);
	}
	
	private void ShowUpgradeSection(PlayerCharacterRO playerCharacter)
	{
		// For heroes not owned by the user, canUpgrade keeps its previous value, false unless set
		// earlier, and the section follows it.
		if (playerCharacter.IsBelongToUser()) {
			canUpgrade = !playerCharacter.isMaxLevel();
		}
		upgradeSection.SetActive (canUpgrade);
	}

	#region Tutorial

	private void RaiseOnFinishTutorial() {
		if (OnFinishTutorial != null) {
			OnFinishTutorial(this, null);
		}
	}

	#endregion

	#region Actions
	
	private void PlayUpgradeEffect() {
		// Takes the first UILevelUpEffect under container, so at least one must exist; its finish
		// callback is what raises the tutorial finish event.
		UILevelUpEffect effect = container.gameObject.GetComponentsInChildren<UILevelUpEffect>()[0];
		effect.FinishPlayEffectEvent = () => {
			RaiseOnFinishTutorial();
		};
		effect.SetCharacter(playerCharacter);
		effect.animController = model.GetComponent<CharacterUIAnimationController>();
		effect.OnUpgradeBtnClick();	
	}
	
	/// <summary>
	/// Reaching exactly max_level reports an achievement, and an analytics event only once the last
	/// tutorial lesson is finished; both sections are then re-evaluated.
	/// </summary>
	private void UpdateDialog() {
		PlayerCharacterRO character = this.playerCharacter;
		if (character.Level == character.itemInfo.max_level) {
			Singleton<AchievementsEventReporter>.Instance.UpgradeCharacterToMaxLevel();
			if (ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId)) {
				Singleton<AnalyticsEventReporter>.Instance.FirstMaxCharacterLevelAfterTutorial();
			} 
		}
		
		ShowEvolveSection(character);
		ShowUpgradeSection(character);
	}
	
	private void BuySoftCurrency() {
		// Closes every dialog in the set, then shows the coin store.
		dialogSet.CloseAllDialogs(UIManager.ShowIAPDialogCoins);
	}

	private LondonLoaderModal ShowLoader() {
		LondonLoaderModal loader = LondonLoaderModal.Init();
		loader.Show();
		return loader;
	}
	
	private void OpenUpgradeDialog()
	{
		// The new dialog is created first and shown only once this one has finished hiding.
		LondonUpgradeCharacterDialog upgradeDialog = LondonUpgradeCharacterDialog.Init(dialogSet, playerCharacter);
		Hide(() => {
			upgradeDialog.Show();
		});
	}
	
	private void OpenEvolveDialog()
	{
		LondonEvolveCharacterDialog evolveDialog = LondonEvolveCharacterDialog.Init(dialogSet, playerCharacter);
		Hide(() => {
			evolveDialog.Show();
		});
	}
	
	private void ShowFailDialog() {
	}

	#endregion
}
