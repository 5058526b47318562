/*
 * Lists the helper players the user can pick for the level being played. On each showing, if the
 * level has a tutorial design and the play_game lesson is unfinished, one helper is built locally
 * from config; otherwise a spinner shows while helpers are requested, and the list is built in the
 * callback. Picking a helper hides this dialog and then opens the single-player lobby with that
 * helper's first character. While the tutorial applies, the first row built becomes the tutorial
 * target, and data-loaded is raised once the rows exist.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LondonHelperListDialog : LondonBaseDarkDialog, ITutorialUIComponent
{
#region TutorialHandle

	public delegate void TutorialHandler();
	public event TutorialHandler ShowTutorialEvent;

#endregion

	public GameObject list;
	public GameObject tutorialHelper;

#region ITutorialUIComponent

	protected event EventHandler OnReadyForTutorial;

	event EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add
		{
			dialogEvents.DialogReadyEvent += value;
		}
		remove
		{
			dialogEvents.DialogReadyEvent -= value;
		}
	}
#endregion

	#region Init Function
	public static LondonHelperListDialog Init(MainDialogsSet ds)
	{
		LondonHelperListDialog dialog = Init<LondonHelperListDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkHelperListDialog");
		// A SelectHelperTutorial component is attached with this dialog as its lessonObject.
		dialog.gameObject.AddComponent<SelectHelperTutorial>().lessonObject = dialog;

		return dialog;
	}
	#endregion

	#region Unity
	/// <summary>
	/// Gets the tutorial button.
	/// </summary>
	/// <returns>The tutorial button.</returns>
	/// <param name="tutorialKey">Tutorial key.</param>
	public GameObject GetTutorialButton(string tutorialKey = null)
	{
		return tutorialHelper;
	}

	/// <summary>
	/// Initializes the dialog.
	/// </summary>
	public override void InitializeDialog()
	{
		disableQuestionButton = true;
		disableYCNButtonsContainer = true;
		base.InitializeDialog();
		// The list is rebuilt on every showing, not only once.
		SetOnShowingAction(CreateHelperList);

		title.text = Util.GetWord("select_helper_title", "Select Helper");
	}
	#endregion

	#region CreateHelperList

	/// <summary>
	/// Create the list of helper.
	/// </summary>
	private void CreateHelperList()
	{
		// Reset here so a row from an earlier show is not returned as the tutorial target before
		// the rebuild.
		tutorialHelper = null;
		EraseList(list.transform);
		var level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

		if (HasTutorial(level))
		{
			ShowTutorialHelper();
		}
		else
		{
			ShowSpinner();

			ApiHandleService<HelperService>.Instance.GetHelpers(CreateList, Error);
		}
	}

	private void ShowTutorialHelper()
	{
		var helpers = new List<PlayerRO>();
		helpers.Add(GetTutorialHelper());
		CreateList(helpers);
	}

	/// <summary>
	/// Creates the list.
	/// </summary>
	/// <param name="helpers">Helper's detail.</param>
	private void CreateList(List<PlayerRO> helpers)
	{
		HideSpinner();
		var level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

		foreach (var helper in helpers)
		{
			// Helpers with no characters get no row. For the rest, only the first character is
			// offered.
			if (helper.characters.IsNullOrEmpty())
			{
				continue;
			}
			var item = HelperItem.Init(list.transform);
			item.SetPlayer(helper);

			PlayerCharacterRO helperCharacter = helper.characters[0];

			item.item.onClick.AddListener(() =>
			{
				ClickCharacterItem(helperCharacter);
			});

			item.characterButton.button.onClick.AddListener(() =>
			{
				ClickCharacterItem(helperCharacter);
			});

			// Only the first row built while the tutorial applies becomes the target.
			if (HasTutorial(level) && tutorialHelper == null)
			{
				tutorialHelper = item.gameObject;
			}
		}

		dialogEvents.RaiseDataLoadedEvent();
	}

	private bool HasTutorial(LevelVO level)
	{
		if (level == null || string.IsNullOrEmpty(level.tutorial_design))
		{
			return false;
		}

		// Returns true only when the level has a tutorial design and the play_game lesson is still
		// unfinished.
		return TutorialService.Instance.IsLessonFinished("play_game") == false;
	}

	private PlayerRO GetTutorialHelper()
	{
		// Builds the helper from CMS data for the configured character id. The character is set to
		// that CMS entry's max level; slot 0 holds its first active ability and slot 1 its first
		// passive ability, and each slot is marked Empty when no such ability exists.
		var characterCMSId = GameConfig.Instance.TutorialSelectTeammate;
		var characterCMSInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find(c => c.id == characterCMSId);

		if(characterCMSInfo == null)
			ConsoleLog.LogError("MissingHelperCharacter:" + characterCMSId);
		
		PlayerRO Data = new PlayerRO();

		Data.user = new UserRO();

		Data.user.username = GameConfig.Instance.TutorialHelperUsername;
		Data.characters = new List<PlayerCharacterRO>();

		PlayerCharacterRO character = new PlayerCharacterRO();

		Data.characters.Add(character);

		character.iuid = "tutorialHelper";
		character.amount = 1;
		character.level = characterCMSInfo.max_level;
		character.character_cms_id = characterCMSId;

		List<CharacterSlotAbilityRO> abilitySlots = new List<CharacterSlotAbilityRO>();

		var abilities = characterCMSInfo.Abilities;

		var active = abilities.Find(a => a.type == AbilityVO.AbilityType.Active);

		var activeSlot = new CharacterSlotAbilityRO();

		activeSlot.slot_cms_id = 0;

		if (active != null)
		{
            activeSlot.ability_source_iuid = character.IUID;
			activeSlot.ability_id = active.id;
			activeSlot.slot_state = CharacterSlotRO.SlotState.Fill;
		}
		else
		{
			activeSlot.slot_state = CharacterSlotRO.SlotState.Empty;
		}

		abilitySlots.Add(activeSlot);

		var passive = abilities.Find(a => a.type == AbilityVO.AbilityType.Passive);

		var passiveSlot = new CharacterSlotAbilityRO();

		passiveSlot.slot_cms_id = 1;

		if (passive != null)
		{
            passiveSlot.ability_source_iuid = character.IUID;
			passiveSlot.ability_id = passive.id;
			passiveSlot.slot_state = CharacterSlotRO.SlotState.Fill;
		}
		else
		{
			passiveSlot.slot_state = CharacterSlotRO.SlotState.Empty;
		}

		abilitySlots.Add(passiveSlot);

		character.ability_slots = abilitySlots;

		return Data;
	}

	/// <summary>
	/// The error text is not used: the spinner is hidden, no rows are built and data-loaded is not
	/// raised.
	/// </summary>
	private void Error(string error)
	{
		HideSpinner();
	}
#endregion

	#region Events

	public virtual void ClickCharacterItem(PlayerCharacterRO helperCharacter)
	{
		SinglePlayerLobbyDialog dialog = SinglePlayerLobbyDialog.Init(dialogSet, helperCharacter);

		Hide(new ClosedDialogAction(() =>
		{
			dialog.Show();
		}));
	}
	#endregion
}
