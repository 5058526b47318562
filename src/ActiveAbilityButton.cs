/*
 * Drives one character's active-ability button during gameplay. Init stores the character, its
 * unit, the info panel and the team controller, gives each listed image its own grayscale
 * material, takes the unit's first active ability and draws the element background, portrait and
 * ability icon. A press goes through Activate, which only acts while the button is responsive (set
 * by OnGameStateChanged in TeamPositioning) and the unit can cast, and toggles isActivated.
 * Outside callers then set the queue number, cooldown and activating effects through
 * UpdateQueueText, EnableCooldown and ClearQueueText. The override delegates let coop mode replace
 * activation and the hold popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActiveAbilityButton : ImageDialogButton {

	private PlayerCharacterRO character;
	private AbilityGameplayTO activeAbility;
	private PlayerCharacterUnit playerCharacterUnit;
	private TeamAbilityController teamAbilityController;
	[HideInInspector]
	public int queueNumber = int.MaxValue;

	public ImageDialogButton abilityIcon;
	public Image elementBackground;
	public ElementSpritePair[] elementBgSprites;

	public GameObject cooldownObject;
	public GameObject buffContainer;


	public GameObject queueObject;
	public Text cooldownText;
	public Text queueText;
	public GameObject activatingEffect;
	public Image fxNonInteractable;
	public bool isActivated;

	public CharacterHoldingEffectController holdingEffect;

	public Material grayscaleMat;
	public List<Image> imageList;

	public BuffIconController buffIconController;
	public ActiveAbilityButtonPlayerName playerName;
	public GameplayCharacterInfoPanel characterInfoPanel;

	/// <summary>
	/// When set, these replace Activate, ShowCharacterInfo and HideCharacterInfo entirely, and the
	/// built-in behaviour is skipped.
	/// </summary>
	public System.Action ActivateOverride;
	public System.Action ShowCharacterInfoOverride;
	public System.Action HideCharacterInfoOverride;

	/// <summary>
	/// Starts false, so Activate ignores presses until OnGameStateChanged reports TeamPositioning.
	/// </summary>
	private bool responsive = false;

    public delegate void ButtonDisabledEvent(ActiveAbilityButton abilityButton);

    public event ButtonDisabledEvent OnButtonDisabled;
	
	public delegate void ButtonPressedEvent();

	public event ButtonPressedEvent OnButtonPressed;

	public static new ActiveAbilityButton CreateObject(GameObject parent) {
		// prefabName is a static field on SimpleDialogButton, so it is assigned right before each
		// CreateButton call.
		SimpleDialogButton.prefabName = "ActiveAbilityButton";
		return CreateButton<ActiveAbilityButton>(parent);
	}

	void Awake() {
		playerName.ResetButton();
	}


	public PlayerCharacterRO GetPlayerCharacterRo() {
		return character;
	}

	//계속 새롭게 쓰이는 버튼의 경우
	public void ReSetAbilityButton(PlayerCharacterRO character, PlayerCharacterUnit playerCharacterunit) {
		this.character = character;
		this.playerCharacterUnit = playerCharacterunit;

		buffIconController.Init(playerCharacterunit);
		EnableButton();
	}

	public void Init(PlayerCharacterRO character, PlayerCharacterUnit playerCharacterunit,  GameplayCharacterInfoPanel characterInfoPanel, TeamAbilityController teamAbilityController) {
		this.character = character;
		this.playerCharacterUnit = playerCharacterunit;
		this.characterInfoPanel = characterInfoPanel;
		this.teamAbilityController = teamAbilityController;

		if(buffIconController == null) {
			buffIconController = GetComponent<BuffIconController> ();
		}
		buffIconController.Init (playerCharacterunit);

		// Each image gets its own copy of grayscaleMat, so GrayScale can change one button's
		// _EffectAmount without touching the shared asset.
		foreach(Image image in imageList) {
			Material mat = new Material (grayscaleMat);
            image.material = mat;
		}

		// Reads through the field set above. With no active abilities, activeAbility keeps its
		// previous value and SetAbilityIcon skips when it is null.
		List<AbilityGameplayTO> abilityList = playerCharacterUnit.GetActiveAbilities();

		if(!abilityList.IsNullOrEmpty()) {
			activeAbility = abilityList [0]; //어차피 하나으니 0만 가져옴
		}


		UpdateGraphic();
	}

	public void OnGameStateChanged( GameplayManager sender, GameStateEnum newState, GameStateEnum oldState ) {
		if( newState == GameStateEnum.TeamPositioning ) {
			MakeButtonResponsive();
		} else {
			MakeButtonUnresponsive();
		}
	}

	public void InitButtonForCoop(string userName, bool isLocalPlayer) {
		// In coop mode a press is passed to the coop controller only while both the lobby mode and
		// the synchronized wait state are SetCharactersPosition; the normal Activate checks never
		// run.
		ActivateOverride = delegate() {
			if (LobbyManager.Instance.gameMode == LobbyManager.GameMode.SetCharactersPosition && Singleton<ClientWaitService>.Instance.GetSynchronizedState() == WaitState.SetCharactersPosition)
				playerCharacterUnit.coopController.AbilitySelected(this);
		};

		playerName.SetPlayerName(userName, isLocalPlayer);

		// The overlay is shown on buttons that belong to other players.
		if(isLocalPlayer) {
			fxNonInteractable.enabled = false;
		} else {
			fxNonInteractable.enabled = true;
		}
	}


	private void UpdateGraphic() {
		// With no character the background and portrait are cleared, but the ability icon and
		// queue text are left as they were.
		if(character == null)
		{
			SetElement (ElementalTypes.None);
			SetImage(null);
		}
		else
		{
			SetElement(character.characterInfo.elemental);
			SetImage(character.characterInfo.src);
			SetAbilityIcon();
			ClearQueueText();
		}
	}

	public void Activate(bool skipActivateOverride = false) {
		if(skipActivateOverride == false && this.ActivateOverride != null)
		{
			this.ActivateOverride();
			return;
		}

		// These checks come after the override, so an override bypasses the death, responsiveness
		// and cast checks.
		if(playerCharacterUnit.IsDead || !responsive || playerCharacterUnit.IsUnableToCast()) {
			return;
		}

		// When the team queue is full, the first queued ability is dropped before this one
		// activates. A second press only clears the flag.
		if (!isActivated) {
			if(teamAbilityController.CanQueueAbility() == false)
			{
				teamAbilityController.UnQueueFirstAbility();
			}
			isActivated = true;
		} else {
			isActivated = false;
		}

		// Fires on both activation and deactivation.
		if (OnButtonPressed != null) {
			OnButtonPressed();
		}
			
	}


	private void SetElement(ElementalTypes elementType)
	{
		if(elementType == ElementalTypes.None)
		{
            elementBackground.enabled = false;
		}
		else
		{
			elementBackground.sprite = ElementSpritePair.GetSpriteByElement(elementType, elementBgSprites);
			elementBackground.enabled = true;
		}
	}

	private void SetAbilityIcon()
	{
		if(this.activeAbility != null)
		{
			this.abilityIcon.SetImage(this.activeAbility.AbilityInfo.GetAbilitySrc());
		}
	}

	public void EnableCooldown(int cooldown)
	{
		// A zero or negative cooldown leaves the overlay as it was, but still clears activation
		// and writes the number.
		if(cooldown > 0)
		{
			this.cooldownObject.SetActive(true);
		}

		DisableActivatingEffects();

		this.isActivated = false;
		UpdateCooldownText(cooldown);
	}

	public void DisableCooldown()
	{
		this.cooldownObject.SetActive(false);
	}

	public void UpdateCooldownText(int cooldown)
	{
		this.cooldownText.text = cooldown.ToString();
	}

	public void UpdateQueueText(int queueNumber)
	{	
		this.queueObject.SetActive(true);
		this.queueText.text = queueNumber.ToString();
		this.queueNumber = queueNumber;

		// The glow is switched on only when the unit is not on cooldown and the effect is not
		// already showing.
		if(playerCharacterUnit.CooldownController.IsCooldownOn() == false  &&
			activatingEffect != null && activatingEffect.activeSelf == false) {	
			this.activatingEffect.SetActive(true);
		}
	}

	public void ClearQueueText()
	{
		this.queueObject.SetActive(false);
		this.queueText.text = string.Empty;
		DisableActivatingEffects();
		this.isActivated = false;
	}

	private void DisableActivatingEffects() {
		// The main slot's effect is turned off only when the button's effect was on, which keeps
		// the two in step.
		if(activatingEffect != null && activatingEffect.activeSelf) {
			activatingEffect.SetActive(false);
			playerCharacterUnit.GetMainSlot().Appearance.activatingEffect.SetActive(false);
		}
	}


	public PlayerCharacterUnit GetPlayerCharacterunit() {
		return playerCharacterUnit;
	}

	/// <summary>
	/// Also clears isActivated and passes this button to OnButtonDisabled listeners. EnableButton
	/// does not bring back the cooldown overlay.
	/// </summary>
	public void DisableButton() {
		cooldownObject.SetActive(false);
		button.enabled = false;
		GrayScale (1);
		isActivated = false;

        if (OnButtonDisabled != null)
        {
            OnButtonDisabled(this);
        }
	}

	public void EnableButton() {
		button.enabled = true;
		GrayScale (0);
	} 

	/// <summary>
	/// Sets _EffectAmount on every listed image's material: DisableButton passes 1 and EnableButton
	/// passes 0.
	/// </summary>
	public void GrayScale(float value){   
		foreach(Image temp in imageList){       
			temp.material.SetFloat("_EffectAmount", value);
		}    
	} 


	//홀드시 팝업
	public void ShowCharacterInfo() {
		if(this.ShowCharacterInfoOverride != null)
		{
			this.ShowCharacterInfoOverride();
			return;
		}

		// Starts the hold effect and opens the panel for this character; HideCharacterInfo
		// reverses both.
		holdingEffect.SelectStart ();
		characterInfoPanel.Show(character);
	}

	public void HideCharacterInfo() {
		if(this.HideCharacterInfoOverride != null)
		{
			this.HideCharacterInfoOverride();
			return;
		}
		
		holdingEffect.SelectEnd ();
		characterInfoPanel.Hide();
	}

	/// <summary>
	/// Sets both the Unity button and the responsive flag that Activate checks.
	/// </summary>
	void MakeButtonResponsive() {
		button.enabled = true;
		responsive = true;
	}

	void MakeButtonUnresponsive() {
		button.enabled = false;
		responsive = false;
	}

}
