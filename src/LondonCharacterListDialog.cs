/*
 * Lists the player's heroes as a grid of character buttons, with a hero count label in the button
 * bar. FillDialog runs on every Showing: it rebuilds the buttons from SetCharacterList, marks the
 * one whose IUID equals dua, records the tutorial target and wires each button to
 * ClickCharacterItem. Subclasses override the list source and the click action. Data-loaded is
 * raised from the on-showing action set in InitializeDialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LondonCharacterListDialog : InfinityGridList, ITutorialUIComponent {

	#region Tutorial

	protected event EventHandler OnReadyForTutorial;
	event EventHandler ITutorialUIComponent.OnReadyForTutorial {
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}
	[HideInInspector]
	public GameObject tutorialCharacter;

	/// <summary>
	/// Returns the same object for every key: the button of the tutorial hero.
	/// </summary>
	public GameObject GetTutorialButton (string tutorialKey = null)
	{
		return tutorialCharacter;
	}

	#endregion

	protected List<PlayerCharacterRO> allChar;
	public static LondonCharacterListDialog Init(MainDialogsSet ds)
	{
		LondonCharacterListDialog dialog = Init<LondonCharacterListDialog>(AppConfig.Instance.DialogSettings.simpleDialog,  ds, AppConfig.Instance.DialogSettings.gridList);
		return dialog;
	}
	public static LondonCharacterListDialog Init()
	{
		LondonCharacterListDialog dialog = Init<LondonCharacterListDialog>(AppConfig.Instance.DialogSettings.simpleDialog, AppConfig.Instance.DialogSettings.gridList);
		return dialog;
	}

	protected string dua;
    private Text amountHero;
	public override void InitializeDialog()
    {
		// The yes, no, cancel and question buttons are disabled, but the container is reactivated
		// below to hold the hero count text.
		disableYButton = true;
		disableNButton = true;
		disableCButton = true;
		disableQuestionButton = true;
		base.InitializeDialog();
		
		buttonsContainer.SetActive(true);

        amountHero = Util.CreatePrefab<Text> ("DialogFont", buttonsContainer.transform);
		SetOnShowingAction(() => {
			dialogEvents.RaiseDataLoadedEvent();
		});
    }

	protected override void Showing()
	{
		base.Showing();
		FillDialog();
	}

	protected override void Shown() {
		ConsoleLog.Log("char list Shown");
		base.Shown();
	}

	protected virtual void SetButtonForTutorial(PlayerCharacterRO playerCharacter, CharacterButton newCharacterItem, bool isLastCharacter) {
		// Only the first button whose hero id equals TutorialSelectCharacter is kept.
		if (tutorialCharacter == null && playerCharacter.characterInfo.id == GameConfig.Instance.TutorialSelectCharacter) {
			tutorialCharacter = newCharacterItem.gameObject;
		}
	}
	
	public void FillDialog() {
		SetTitle();
        EraseList (list.transform);
        SetCharacterList();
		
		int idx = 0;
		foreach (PlayerCharacterRO sour in allChar) {
			// Each entry is fetched again from the inventory by IUID, so buttons and clicks use
			// the inventory instance; the cast gives null if the item is not a PlayerCharacterRO.
			PlayerCharacterRO playerCharacter = CSharpSingleton<InventoryService>.Instance.GetItem(sour.IUID) as PlayerCharacterRO;
			CharacterButton newCharacterItem = CharacterButton.CreateObject(list);
			newCharacterItem.SetItem(playerCharacter);
			
			if (dua == sour.IUID) {
				newCharacterItem.SelectCharacter(true);
			}
			SetButtonForTutorial(playerCharacter, newCharacterItem, idx == allChar.Count - 1);
			idx++;
			
			// playerCharacter is declared inside the loop, so each listener captures its own hero.
			newCharacterItem.button.onClick.AddListener(() => {
                ClickCharacterItem(playerCharacter);
			});
		}
        
        // For example, 7 heroes with the default word gives "7 Heroes".
        amountHero.text = allChar.Count.ToString() + " " + Util.GetWord("heroes_button", "Heroes");
	}
	
	public virtual void SetCharacterList ()
	{
		allChar = CSharpSingleton<InventoryService>.Instance.GetCharacters ();
		allChar.Sort(SortByPower);
	}

	public virtual void ClickCharacterItem (PlayerCharacterRO character)
	{
		// A null hero falls back to the player's first hero; the detail dialog opens
		// non-interactive, so no lesson components are attached.
		LondonCharacterDialog characterDialog = LondonCharacterDialog.Init(dialogSet, character ?? ApiHandleService<PlayerService>.Instance.player.characters[0], false);

		Hide(() => {
			characterDialog.Show();
		});
	}
	
	private string GetWord(string word) {
		// Appending an empty string turns a null lookup result into "".
		return CSharpSingleton<GameWordService>.Instance.GameWords (word) + string.Empty;
	}

	public virtual void SetTitle () {
		title.text = Util.GetWord("heroes_button", "Heroes");
	}

	#region Sort
	public int SortByPower(PlayerCharacterRO p1, PlayerCharacterRO p2)
	{
		return 0;
	}
	#endregion
}
