/*
 * Shows the cards of one team in a grid and lets tab buttons pick which team is shown. Awake wires
 * each tab and the sorting control, then selects the first tab's team. SwitchTeam updates the tab
 * highlights and rebuilds the grid only when the team id changes. RenderCurrentTeam destroys the
 * old cards, reads the team from TeamService and builds one card per capacity slot; UpdateGraphic
 * fills a slot by matching the card's ScrollIndex to the member's position. Card clicks are
 * forwarded through OnButtonAction, and additions go through TeamService and are saved locally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class InventoryTeamController : MonoBehaviour
{
	public TabButton[] tabButtons;
	public GameObject characterGrid;
	public InventorySorting sorting;

	private List<TeamCharacterRO> teamCharacters;
	public List<TeamCharacterRO> TeamCharacters { get { return teamCharacters; } }

	private List<CharacterButton> characterButtons;
	public List<CharacterButton> CharacterButtons { get { return characterButtons; } }

	/// <summary>
	/// Starts at -1 so the first SwitchTeam call from Awake sees a change and renders, as long as
	/// no tab uses -1 as its index.
	/// </summary>
	private int selectedTeamId = -1;
	public int SelectedTeamId { get { return this.selectedTeamId; } }

	public event Action<CharacterButton> OnButtonAction;

	void Awake()
	{
		// With no tabs no team is selected, so no cards are built and UpdateGraphic returns early
		// on every call.
		if (tabButtons == null || tabButtons.Length == 0) {
			return;
		}

		foreach (TabButton tabButton in this.tabButtons) {
			tabButton.Init (OnTabButton);
		}

		if (sorting != null) {
			sorting.OnSortingChanged += HandleOnSortingChanged;
		}

		this.SwitchTeam (this.tabButtons[0].TabIndex);
	}

	void OnDestroy()
	{
		if (sorting != null) {
			sorting.OnSortingChanged -= HandleOnSortingChanged;
		}
	}

	void HandleOnSortingChanged (InventorySorting obj)
	{
		this.UpdateAllCardGraphic ();
	}

	void SwitchTeam(int teamId)
	{
		// Read before the assignment, so clicking the active tab again only refreshes the
		// highlights and does not rebuild the cards.
		bool anyChange = this.selectedTeamId != teamId;

		this.selectedTeamId = teamId;
		foreach (TabButton button in tabButtons) {
			if (button.TabIndex == teamId) {
				button.Select ();
			} else {
				button.Unselect();
			}
		}

		if (anyChange) {
			this.RenderCurrentTeam ();
		}
	}

	void OnTabButton(TabButton selectedButton)
	{
		SwitchTeam (selectedButton.TabIndex);
	}

	public void RenderCurrentTeam()
	{
		// The old cards must be destroyed before the list is replaced, or they would stay in the
		// grid with no reference left to them.
		if (this.CharacterButtons != null) {
			foreach (CharacterButton button in this.CharacterButtons) {
				Destroy (button.gameObject);
			}
		}

		this.characterButtons = new List<CharacterButton> ();
		teamCharacters = CSharpSingleton<TeamService>.Instance.GetTeamCharacters (this.selectedTeamId);

		// Builds TeamCapacity slots whatever the team size: with a capacity of 5 and 3 members, 5
		// cards are made and the 2 unmatched slots get SetItem(null).
		for (int i = 0; i < CSharpSingleton<TeamService>.Instance.TeamCapacity; ++i) {
			CharacterButton buttonEntry = CharacterButton.CreateObject (characterGrid);
			buttonEntry.hidePartyIcon = true;
			buttonEntry.ScrollCellIndex (i);

			this.characterButtons.Add (buttonEntry);

			// Must follow Add, because UpdateGraphic looks the card up in characterButtons and
			// returns when position >= Count.
			this.UpdateGraphic (i);

			// buttonEntry is declared inside the loop, so each listener raises the event with its
			// own card.
			buttonEntry.button.onClick.AddListener (() =>
				{
					if (OnButtonAction != null) OnButtonAction(buttonEntry);
				}
			);
		}


	}

	public bool IsInCurrentTeam(string iuid)
	{
		return CSharpSingleton<TeamService>.Instance.IsInTeam (this.selectedTeamId, iuid);
	}

	public void StartShakeAnimation()
	{
		if (this.characterButtons == null) {
			return;
		}

		foreach (CharacterButton button in this.characterButtons) {
			button.StartShakeAnimation ();
		}
	}

	public bool AddToCurrentTeam(string iuid, int? position = null)
	{
		// A null position leaves the slot choice to TeamService; the returned character's position
		// decides which card is redrawn.
		TeamCharacterRO character = CSharpSingleton<TeamService>.Instance.AddToTeam (this.selectedTeamId, iuid, position);
		if (character != null) {
			this.UpdateGraphic (character.position);
			CSharpSingleton<TeamService>.Instance.SaveTeamsToLocal ();
		}

		return character != null;
	}

	public void UpdateAllCardGraphic()
	{
		for (int i = 0; i < CSharpSingleton<TeamService>.Instance.TeamCapacity; ++i) {
			this.UpdateGraphic (i);
		}
	}

	void UpdateGraphic(int position)
	{
		// Guards calls before RenderCurrentTeam or with a position beyond the built cards;
		// characterButtons may not exist yet.
		if (characterButtons == null || position >= characterButtons.Count) {
			return;
		}

		// Matches on the ScrollIndex given by ScrollCellIndex in RenderCurrentTeam, so slot i is
		// the card built on iteration i.
		CharacterButton button = characterButtons.Find (
			(CharacterButton entry) => 
			{
				return entry.ScrollIndex == position;
			});

		// When no member holds this position, playerCharacter stays null and SetItem receives
		// null.
		TeamCharacterRO selectedTeamCharacter = teamCharacters.Find (character => character.position == position);

		PlayerCharacterRO playerCharacter = null;
		if (selectedTeamCharacter != null) {
			// The as cast yields null when the inventory item is not a PlayerCharacterRO.
			playerCharacter = CSharpSingleton<InventoryService>.Instance.GetItem (selectedTeamCharacter.iuid) as PlayerCharacterRO;
		}

		if (sorting != null) {
			button.sortingType = sorting.CurrentSortingTypeInt;
		}

		button.SetItem (playerCharacter);
	}

	public void StopShakeAnimation()
	{
		if (this.characterButtons == null) {
			return;
		}

		foreach (CharacterButton button in this.characterButtons) {
			button.StopShakeAnimation ();
		}
	}
}
