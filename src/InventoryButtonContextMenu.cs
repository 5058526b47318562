/*
 * Context menu for an inventory entry with Info, Assign and Set as Leader buttons, each raising
 * its matching event before the menu hides. Awake deactivates the menu, builds the three buttons
 * into the container and attaches a tutorial component for each lesson in progress. ShowMenu then
 * picks the visible buttons, records the show time and raises MenuShownEvent, which tutorials also
 * receive as OnReadyForTutorial. DestroyContextMenu only deactivates the object, so the same menu
 * can be shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryButtonContextMenu : BaseContextMenu, ITutorialUIComponent
{
	public delegate void ButtonClickHandler ();

	public event ButtonClickHandler OpenInfoEvent;
	public event ButtonClickHandler SwitchCharacterEvent;
	public event ButtonClickHandler SetLeaderEvent;

	public Button infoButton;
	public Button useButton;
	public Button setLeaderButton;
	public GameObject buttonContainer;
	public event System.EventHandler MenuShownEvent;

	/// <summary>
	/// Explicit interface event that shares its subscribers with MenuShownEvent.
	/// </summary>
	event System.EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add { MenuShownEvent += value; }
		remove { MenuShownEvent -= value; }
	}

	RectTransform menuRect;
	float showTime;
	public float minLifetimeToDestroy = .1f;

	public void RaiseMenuShownEvent()
	{
		if(MenuShownEvent != null)
			MenuShownEvent(this, null);
	}

	/// <summary>
	/// Maps a tutorial key to the button that lesson points at; a null or unknown key returns null.
	/// </summary>
	public GameObject GetTutorialButton (string tutorialKey = null)
	{
		if (tutorialKey == SelectCharacterContextMenuTutorial.TutorialKey)
		{
			return infoButton.gameObject;
		}
		if(tutorialKey == SetTeammateWorldMapClickCharMenu.TutorialKey)
		{
			return useButton.gameObject;
		}
		if (tutorialKey == UpgradeCharacterMainTutorial.TutorialKey)
		{
			return infoButton.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Any lesson in progress turns off tapAnywhereToClose, so the menu then closes only through
	/// one of its buttons.
	/// </summary>
	void InitTutorials ()
	{
		var selectCharInfoMenu = ApiHandleService<TutorialService>.Instance.GetCurrentLesson (
			SelectCharacterContextMenuTutorial.TutorialKey);
		if(selectCharInfoMenu != null)
		{
			tapAnywhereToClose = false;
			var selectCharInfoMenuTut = gameObject.AddComponent<SelectCharacterContextMenuTutorial>();
			selectCharInfoMenuTut.lessonObject =  this;
		}

		var setTeammateWorldClickCharMenu = ApiHandleService<TutorialService>.Instance.GetCurrentLesson (
			SetTeammateWorldMapClickCharMenu.TutorialKey);
		if(setTeammateWorldClickCharMenu != null)
		{
			tapAnywhereToClose = false;
			var setTeammateContextMenuTut = gameObject.AddComponent<SetTeammateContextMenu>();
			setTeammateContextMenuTut.lessonObject =  this;
		}

		var upgradeCharacterMainMenu = ApiHandleService<TutorialService>.Instance.GetCurrentLesson (
			UpgradeCharacterMainTutorial.TutorialKey);
		if(upgradeCharacterMainMenu != null)
		{
			tapAnywhereToClose = false;
			var upgradeCharacterMainTutorial = gameObject.AddComponent<UpgradeCharacterMainTutorial>();
			upgradeCharacterMainTutorial.lessonObject = this;
			upgradeCharacterMainTutorial.tutorialIndex = 2;
		}
	}

	void Awake ()
	{
		gameObject.SetActive (false);
		menuRect = GetComponent<RectTransform> ();

		// The Info button comes from buttonPrefab, while the Assign and Set as Leader fields act
		// as templates that are replaced by their instantiated copies.
		infoButton = InstantiateButton (buttonPrefab, Util.GetWord("inventory_context_info", "Info"), InfoButtonClick);
		infoButton.transform.SetParent (buttonContainer.transform);

		useButton = InstantiateButton (useButton, Util.GetWord("inventory_context_use", "Assign"), SwitchCharacterClick);
		useButton.transform.SetParent (buttonContainer.transform);

		setLeaderButton = InstantiateButton(setLeaderButton, Util.GetWord("inventory_context_set_leader", "Set as Leader"), SetLeaderClick);
		setLeaderButton.transform.SetParent(buttonContainer.transform);

		InitTutorials();
	}

	public override void SetPosition (RectTransform positionReference, Transform parent)
	{
		base.SetPosition (positionReference, parent);
		menuRect.position = positionReference.position;
	}

	/// <summary>
	/// Info is always shown; Assign and Set as Leader follow the arguments.
	/// </summary>
	public void ShowMenu (bool canUpgrade, bool canAssignAsTeamMember, bool canSetAsLeader)
	{
		ConsoleLog.Log ("ShowMenu");
		infoButton.gameObject.SetActive(true);
		useButton.gameObject.SetActive (canAssignAsTeamMember);
		setLeaderButton.gameObject.SetActive (canSetAsLeader);
		showTime = Time.time;
		gameObject.SetActive (true);
		// Clearing destroyed lets a later DestroyContextMenu call hide the menu again.
		destroyed = false;
		RaiseMenuShownEvent();
	}

	void InfoButtonClick ()
	{
		if (OpenInfoEvent != null) 
		{
			OpenInfoEvent ();
		}
		DestroyContextMenu (true);
	}

	void SwitchCharacterClick ()
	{
		if (SwitchCharacterEvent != null) 
		{
			SwitchCharacterEvent ();
		}
		DestroyContextMenu (true);
	}

	void SetLeaderClick ()
	{
		if (SetLeaderEvent != null) 
		{
			SetLeaderEvent ();
		}
		DestroyContextMenu (true);
	}

	/// <summary>
	/// Close requests within minLifetimeToDestroy of showing are ignored: shown at 5.00 s, a call
	/// at 5.05 s does nothing, while a button tap at 5.20 s hides the menu. After that, calls do
	/// nothing until the next ShowMenu, and taps outside the buttons are ignored while
	/// tapAnywhereToClose is false.
	/// </summary>
	public override void DestroyContextMenu (bool tapButton)
	{
		if (Time.time - showTime < minLifetimeToDestroy)
		{
			return;
		}
		if (destroyed || !tapAnywhereToClose && !tapButton)
		{
			return;
		}
		destroyed = true;
		ConsoleLog.Log ("DestroyContextMenu");
		gameObject.SetActive (false);
	}

	void OnDestroy ()
	{
		OpenInfoEvent = null;
		SwitchCharacterEvent = null;
	}
}
