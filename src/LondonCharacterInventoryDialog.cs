/*
 * Hero inventory dialog: a list of all characters plus the current team strip from
 * InventoryTeamController. In Idle, clicking a list or team card scrolls it into view and then
 * opens a context menu for it. Choosing to switch either adds the character to the team directly
 * or enters Switching, where the team cards move to the front overlay and shake until a team card
 * is clicked to take the character. Leader changes go through SetLeaderService and redraw the old
 * and new leader's buttons; tutorial lessons scroll to a target character and then raise the
 * data-loaded event.
 */
using System.Collections;

using UnityEngine;
using LanmeTra.Inventory.Filter;
using UnityEngine.UI;



using DG.Tweening;
public class LondonCharacterInventoryDialog : BaseInventoryDialog, ITutorialUIComponent
{
	public static string baseDialogLayoutPrefabName = "CharacterInventory";

	[Header("Character Inventory")]
	public Text switchCharacterText;
	public Transform centerSelectedPosition;

	[Header("Current Team")]
	public InventoryTeamController team;
	public Text currentTeamText;
	public GameObject currentTeamListObj;

	[Header("Character List")]
	public Text allCharacterText;

	public LondonCharacterList InventoryCharacterGrid { get { return this.InventoryItemGrid as LondonCharacterList; } }

	// ITutorialUIComponent stuffs
	protected event System.EventHandler OnReadyForTutorial;

	/// <summary>
	/// Subscriptions made through the interface are routed to dialogEvents.DialogReadyEvent, not to
	/// the protected event of the same name.
	/// </summary>
	event System.EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}

	[HideInInspector]
	public GameObject tutorialCharacter;

	/// <summary>
	/// tutorialKey is ignored; the stored button comes from MoveToCharacterItem or
	/// SetButtonForTutorial and may be null.
	/// </summary>
	public GameObject GetTutorialButton(string tutorialKey = null)
	{
		return this.tutorialCharacter;
	}

	/// <summary>
	/// Set by ShowContextMenu and read by the switch, leader and info actions that follow the menu.
	/// </summary>
	private PlayerCharacterRO selectedCharacter;

	public override void InitializeDialog()
	{
		base.InitializeDialog();
	}

	public static LondonCharacterInventoryDialog Init(MainDialogsSet ds)
	{
		return Init<LondonCharacterInventoryDialog> ("LondonSimpleDarkDialog", ds, baseDialogLayoutPrefabName);
	}

	protected override void InitComponents()
	{
		base.InitBaseComponents<LondonCharacterList>();

		// Removed again in OnDestroy.
		this.team.OnButtonAction += HandleOnTeamButtonAction;

		InventoryCharacterGrid.SetFilters (null, InventoryFilter.IsSellSelectionAllow, false);

		this.headerBottomBorder.SetActive (true);
		this.title.text = Util.GetWord ("heroes_button", "Heroes");
		this.currentTeamText.text = Util.GetWord ("current_team", "Current Team");
		this.allCharacterText.text = Util.GetWord ("all_heroes", "All Heroes");
		this.switchCharacterText.text = Util.GetWord ("select_card", "Select card to be replaced");

		this.InitFrontSelectedItemButton<CharacterButton> ("CharacterButton");

		// Tutorial targeting runs only when no tutorial button has been chosen yet.
		if (this.tutorialCharacter == null) {
			this.PrepareButtonForEquipTutorial ();
		}
	}

	protected override void InitSorting()
	{
		this.InventoryItemGrid.InitSorting<EquipmentSortingOptions>(this.sorting, EquipmentSortingOptions.sort_star, SortingDirection.Descending);
	}

	protected override void Showing()
	{
		base.Showing ();
		// Every team slot is redrawn on each show, so the strip reflects the current inventory and
		// sort order.
		this.team.UpdateAllCardGraphic ();
	}

	IEnumerator MoveToCharacterItem(string characterToEquip, bool skipTeammates = false)
	{
		// The scan begins one second after the coroutine starts.
		yield return new WaitForSeconds (1);

		InventoryEntryButton selectedButton = null;
		this.tutorialCharacter = null;

		// First pass: the first built button whose item id matches; with skipTeammates, characters
		// in any team are passed over so the tutorial points at one that is free.
		for (int i = 0; i < InventoryCharacterGrid.ItemButtons.Count; ++i) {
			PlayerItemRO playerItem = InventoryCharacterGrid.ItemButtons[i].Item.item;

			if (playerItem == null || playerItem.itemInfo.id != characterToEquip) {
				continue;
			}

			if (skipTeammates && CSharpSingleton<TeamService>.Instance.IsInAnyTeam(playerItem.iuid)) {
				continue;
			}

			selectedButton = InventoryCharacterGrid.ItemButtons[i];
			break;

		}

		// Fallback: the match is taken from SelectableItems and bound into the first button with
		// CreateButtonEntry; if nothing matches, null is bound and that button still becomes the
		// target.
		if (selectedButton == null) {
			SelectableItemTO selectedCharacter = null;
			foreach (SelectableItemTO entry in InventoryCharacterGrid.SelectableItems) {
				if (entry.item.itemInfo.id != characterToEquip) {
					continue;
				}

				if (skipTeammates && CSharpSingleton<TeamService>.Instance.IsInAnyTeam(entry.item.iuid)) {
					continue;
				}

				selectedCharacter = entry;
				break;
			}

			selectedButton = InventoryCharacterGrid.ItemButtons[0];
			InventoryCharacterGrid.CreateButtonEntry (InventoryCharacterGrid.ItemButtons [0], selectedCharacter);
		}

		// Both branches end with the data-loaded event; when a button is found, it is raised only
		// after the 0.2 s scroll finishes.
		if (selectedButton != null) {
			this.tutorialCharacter = selectedButton.gameObject;
			InventoryItemGrid.MoveIntoView (selectedButton, 0.2f, () =>
				{
					dialogEvents.RaiseDataLoadedEvent();
				}
			);
		} else {
			dialogEvents.RaiseDataLoadedEvent();
		}
	}

	/// <summary>
	/// The three lessons are checked independently, so when several are active several coroutines
	/// run and the last to finish sets tutorialCharacter.
	/// </summary>
	void PrepareButtonForEquipTutorial()
	{
		if (ApiHandleService<TutorialService>.Instance.GetCurrentLesson(SetTeammateWorldMapClickCharMenu.TutorialKey) != null) {
			string characterToEquip = GameConfig.Instance.TutorialSelectTeammate;
			StartCoroutine (this.MoveToCharacterItem (characterToEquip, true));
		}

		if (ApiHandleService<TutorialService>.Instance.GetCurrentLesson(SelectEquipmentTutorial.TutorialKey) != null) {
			string characterToEquip = GameConfig.Instance.TutorialSelectCharacterToEquip;
			StartCoroutine (this.MoveToCharacterItem (characterToEquip));
		}

		if (ApiHandleService<TutorialService>.Instance.GetCurrentLesson(UpgradeCharacterMainTutorial.TutorialKey) != null) {
			string characterToEquip = GameConfig.Instance.TutorialSelectCharacterToUpgrade;
			StartCoroutine (this.MoveToCharacterItem (characterToEquip));
		}
	}

	void PrepareButtonForSetTeammateTutorial()
	{

	}

	void HandleOnTeamButtonAction (CharacterButton entry)
	{
		// In Idle a team card opens the same menu as a list card; in Switching the clicked slot
		// receives selectedCharacter.
		if (this.dialogState == DialogState.Idle) {
			this.ShowContextMenu (entry);
		} else if (this.dialogState == DialogState.Switching) {
			// Captured before AddToCurrentTeam replaces the slot's occupant, so the displaced
			// character's list button can be redrawn too.
			string previouslySelectedCharacterIUID = string.Empty;
			if (entry.Item != null) {
				previouslySelectedCharacterIUID = entry.Item.item.IUID;
			}
			// ScrollIndex serves as the team position, matching the index set by ScrollCellIndex
			// in RenderCurrentTeam.
			this.team.AddToCurrentTeam (selectedCharacter.IUID, entry.ScrollIndex);
			this.UpdateButtonsGraphic (selectedCharacter.IUID);

			if (!string.IsNullOrEmpty(previouslySelectedCharacterIUID)) {
				this.UpdateButtonsGraphic (previouslySelectedCharacterIUID);
			}

			// Leaving Switching makes ChangeDialogState call RenderCurrentTeam, which rebuilds the
			// cards that were moved to the overlay.
			this.ChangeDialogState (DialogState.Idle);
		}
	}

	protected override void HandleOnListButtonAction (InventoryEntryButton entry)
	{
		// animating blocks a new menu while an earlier scroll is still running.
		if (this.dialogState == DialogState.Idle && !this.animating) {
			this.ShowContextMenu (entry as CharacterButton);
		}
	}

	protected override void CloseFrontOverlay ()
	{
		base.CloseFrontOverlay ();

		this.switchCharacterText.gameObject.SetActive (false);
	}

	void MoveTeamToFrontOverlay()
	{
		// worldPositionStays true keeps each card at the same place on screen while it changes
		// parent.
		foreach (CharacterButton button in team.CharacterButtons) {
			button.transform.SetParent (this.frontUIContainer, true);
		}
	}

	void ShowContextMenu(CharacterButton buttonEntry)
	{
		// A card without a character gives null from the cast, and no menu opens.
		selectedCharacter = buttonEntry.TypedItem.item as PlayerCharacterRO;
		if (selectedCharacter == null) {
			return;
		}

		bool isMaxLevel = selectedCharacter.isMaxLevel ();
		bool haveEvolve = EvolveItemService.HaveNextEvolution (selectedCharacter);

		bool isReadyToEvolve = haveEvolve && isMaxLevel;
		bool canUpgrade = !isMaxLevel;
		bool isInCurrentTeam = team.IsInCurrentTeam (selectedCharacter.IUID);

		// Stays true until the MoveIntoView callback, so list clicks are ignored meanwhile.
		animating = true;

		InventoryItemGrid.MoveIntoView (buttonEntry, 0.2f, () =>
			{
				animating = false;
				// Show context menu after animation
				contextMenu.SetPosition(buttonEntry.GetComponent<RectTransform>(), buttonEntry.transform.parent);
				// The flags passed are: below max level, not already in the current team, and not
				// already leader.
				contextMenu.ShowMenu(canUpgrade, !isInCurrentTeam, !selectedCharacter.IsLeader());

				// Show front selected item button

				this.ShowFrontSelectedItemButton(buttonEntry);
			}
		);
	}

	protected override void OpenInfoDialog()
	{
		// The info dialog is created before Hide and shown only in the hide callback, after the
		// overlay has closed.
		LondonCharacterDialog characterDialog = LondonCharacterDialog.Init (this.dialogSet, this.selectedCharacter, true);

		Hide (() =>
			{
				this.CloseFrontOverlay();
				characterDialog.Show();
			}
		);
	}

	protected override void StartSwitchCharacter()
	{
		if (selectedCharacter == null) {
			return;
		}

		// The team service picks the slot; if the add succeeds the menu simply closes, otherwise
		// the dialog enters Switching so the user picks the slot to replace.
		if (this.team.AddToCurrentTeam (selectedCharacter.IUID)) {
			this.UpdateButtonsGraphic (selectedCharacter.IUID);
			this.CloseFrontOverlay ();
		} else {
			this.ChangeDialogState (DialogState.Switching);
		}
	}

	protected override void SetLeader()
	{
		// The request is asynchronous; the button is redrawn and the overlay closed at once, and
		// the spinner stays until a callback hides it.
		ApiHandleService<SetLeaderService>.Instance.SetLeader(selectedCharacter.IUID, OnSetLeaderSuccess, OnSetLeaderFail);
		this.UpdateButtonsGraphic (selectedCharacter.IUID);
		this.CloseFrontOverlay ();

		this.ShowSpinner();
	}

	protected void OnSetLeaderSuccess(PlayerRO updatingPlayerRO)
	{
		this.HideSpinner ();

		// Subscribed just before UpdatePlayer so a leader change that follows is caught;
		// OnLeaderChanged removes itself on its first call.
		CSharpSingleton<PlayerEventService>.Instance.OnLeaderChanged += OnLeaderChanged;
		ApiHandleService<PlayerService>.Instance.player.UpdatePlayer (updatingPlayerRO);
	}

	protected void OnSetLeaderFail(string message)
	{
		this.HideSpinner ();
		Singleton<InGameNotificationManager>.Instance.ShowMessage (message, InGameNotificationManager.MessageColor.Red);
	}

	protected void OnLeaderChanged(UserRO oldUser, UserRO newUser)
	{
		CSharpSingleton<PlayerEventService>.Instance.OnLeaderChanged -= OnLeaderChanged;

		foreach (CharacterButton button in this.team.CharacterButtons) {
			if (button == null || button.Item == null) {
				continue;
			}

			if (button.Item.item.IUID == oldUser.leader || button.Item.item.IUID == newUser.leader) {
				button.UpdateGraphic ();
			}
		}

		// At most the old and new leader need redrawing, so the scan stops once two buttons are
		// updated: with them at indexes 3 and 7, it ends at 7.
		int changeCount = 0;
		foreach (InventoryEntryButton button in this.InventoryItemGrid.ItemButtons) {
			if (button == null || button.Item == null || button.Item.item == null) {
				continue;
			}

			if (button.Item.item.IUID == oldUser.leader || button.Item.item.IUID == newUser.leader) {
				button.UpdateGraphic ();
				changeCount++;
			}

			if (changeCount > 1) {
				break;
			}
		}
	}

	public override void ChangeDialogState(DialogState dialogState)
	{
		if (this.dialogState == dialogState) {
			return;
		}

		// The old state is kept so that leaving Switching rebuilds the team cards inside
		// characterGrid after they were moved to the overlay and shaken.
		DialogState oldState = this.dialogState;
		this.dialogState = dialogState;

		if (oldState == DialogState.Switching) {
			this.team.RenderCurrentTeam ();
		}

		switch (dialogState) {
		case DialogState.Idle:
			if (this.InventoryCharacterGrid.Mode != BaseInventoryGridView.ListMode.Normal) {
				this.InventoryCharacterGrid.SetMode (BaseInventoryGridView.ListMode.Normal);
			}

			this.CloseFrontOverlay ();

			break;
		case DialogState.Switching:
			
			if (this.InventoryCharacterGrid.Mode != BaseInventoryGridView.ListMode.Disabled) {
				this.InventoryCharacterGrid.SetMode (BaseInventoryGridView.ListMode.Disabled);
			}

			// Animate, shake, and Move current team to front ui
			this.MoveTeamToFrontAndShake();

			this.switchCharacterText.gameObject.SetActive (true);
			// Tweens the front selected card to centerSelectedPosition over 0.3 s.
			this.frontSelectedItemButton.transform.DOMove (this.centerSelectedPosition.position, 0.3f);

			break;
		case DialogState.Selling:

			if (this.InventoryCharacterGrid.Mode != BaseInventoryGridView.ListMode.MultiSelection) {
				this.InventoryCharacterGrid.SetMode (BaseInventoryGridView.ListMode.MultiSelection);
			}

			break;
		}
	}

	void MoveTeamToFrontAndShake()
	{
		// Clears the flag that ShowContextMenu sets before its scroll.
		animating = false;
		this.MoveTeamToFrontOverlay ();
		this.team.StartShakeAnimation ();
	}

	protected virtual void SetButtonForTutorial(PlayerCharacterRO playerCharacter, CharacterButton newCharacterItem, bool isLastCharacter)
	{
		// Only the first matching character is kept.
		if (this.tutorialCharacter == null && playerCharacter.characterInfo.id == GameConfig.Instance.TutorialSelectCharacter) {
			tutorialCharacter = newCharacterItem.gameObject;
		}
	}

	public override void Closed()
	{
		base.Closed ();
		// Teams are sent to the backend on close, whereas AddToCurrentTeam only saves them
		// locally.
		CSharpSingleton<TeamService>.Instance.SaveTeamsToBackend ();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		this.team.OnButtonAction -= HandleOnTeamButtonAction;
	}
}
