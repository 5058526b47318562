/*
 * Specialises the item-upgrade dialog for characters. Init sets the target character and attaches
 * a tutorial component. The material grid lists only other characters, and team members and the
 * player's leader are excluded as material. An upgrade first warns when a selected material wears
 * equipment; on server success it plays UpgradeCharacterSceneController on a copy of the target
 * before the base callback runs. While the main upgrade lesson is unfinished, Shown starts a
 * coroutine that picks a material button, scrolls to it and raises the data-loaded event.
 * Tutorials read that button through GetTutorialButton and hear about selection changes through
 * OnFinishTutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LondonUpgradeCharacterDialog : LondonUpgradeItemDialog, ITutorialUIComponent, ITutorialUIWithListenerOfFinishEvent
{
	private UpgradeCharacterPickCharactersToConsume pickCharsTutorial;
    /// <summary>
    /// Set by MoveToCharacterAfterPause; it stays null until that coroutine finds a candidate, and
    /// while null it blocks RaiseOnFinishTutorial.
    /// </summary>
    private GameObject tutorialCharacter;
	
	public static LondonUpgradeCharacterDialog Init(MainDialogsSet ds, PlayerCharacterRO targetCharacter)
	{
		// Builds from the "LondonSimpleDarkDialog" layout and sets the target before attaching the
		// pick-characters tutorial, whose lessonObject is this dialog.
		LondonUpgradeCharacterDialog instance = InfinityDialogAbstractClass.Init<LondonUpgradeCharacterDialog> ("LondonSimpleDarkDialog", ds, "CharacterUpgrade");
		instance.SetItem(targetCharacter);

		instance.pickCharsTutorial = instance.gameObject.AddComponent<UpgradeCharacterPickCharactersToConsume>();
		instance.pickCharsTutorial.lessonObject = instance;
        return instance;
	}
	
	private event System.EventHandler OnFinishTutorial;
    /// <summary>
    /// The explicit interface event stores subscribers in the private OnFinishTutorial field, so
    /// RaiseOnFinishTutorial can invoke them.
    /// </summary>
    event System.EventHandler ITutorialUIWithListenerOfFinishEvent.OnFinishTutorial
    {
        add
        {
            OnFinishTutorial += value;
        }
        
        remove
        {
            OnFinishTutorial -= value;
        }
    }
	
	protected event System.EventHandler OnReadyForTutorial;
	event System.EventHandler ITutorialUIComponent.OnReadyForTutorial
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

	/// <summary>
	/// For the upgrade-button lesson at part 2, returns the upgrade button. Every other key or part
	/// returns tutorialCharacter, which may be null; for example, that key at part 1 returns the
	/// highlighted material.
	/// </summary>
	public GameObject GetTutorialButton(string tutorialKey = null)
	{ 
		if(tutorialKey == UpgradeCharacterUpgradeButton.TutorialKey)
		{ 
			int tutorialStep = ApiHandleService<TutorialService>.Instance.GetLessonManager(tutorialKey, true).currentLessonPart;
			if (tutorialStep == 2)
			{
				return upgradeButton.gameObject;
			}
		}
        return tutorialCharacter;
	}

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		title.text = Util.GetWord("upgrade_hero_title", "Hero Upgrade");
		allItemText.text = Util.GetWord("all_heroes","All Heroes");
	}

	protected override void Shown()
	{
		base.Shown();
		MoveToCharacter();
	}

    /// <summary>
    /// Stops at the first selected material that is a character wearing any equipment; entries that
    /// are not characters are skipped.
    /// </summary>
    bool IsMaterialEquipAnyEquipment()
    {
        foreach (SelectableItemTO item in selectedItems)
        {
            PlayerCharacterRO character = item.item as PlayerCharacterRO;
            if (character != null && character.IsEquipAnyEquipment())
            {
                return true;
            }
        }
        return false;
    }

    void WarnMaterialEquipAnyEquipment()
    {
        // OK runs base.DoUpgradeItem directly, so this class's equipment check is not repeated;
        // Cancel only closes the prompt.
        SimpleMessageDialog.ShowOkCancelDialog(string.Empty, Util.GetWord("upgrade_material_equip_equipment", "Some material characters equip an equipments, Do you want to continue?"), base.DoUpgradeItem);
    }

    /// <summary>
    /// Rejects null entries, entries without itemInfo, non-characters, and the target itself
    /// (compared by reference).
    /// </summary>
    protected override bool FilterFunction(PlayerItemRO item)
    {
        if (item == null || item.itemInfo == null || !(item is PlayerCharacterRO) || item == targetItem)
        {
            return false;
        }

        return true;
    }

	protected override bool IsAllowToUseAsMaterial(PlayerItemRO item)
	{
		// Adds two rules to the base check: the item is in no team, and its IUID is not the
		// leader's, compared ignoring case ("abc" matches "ABC").
		return base.IsAllowToUseAsMaterial(item) && !CSharpSingleton<TeamService>.Instance.IsInAnyTeam(item.IUID) && !item.IUID.Equals(ApiHandleService<PlayerService>.Instance.player.user.leader, StringComparison.InvariantCultureIgnoreCase);
	}

    protected override void DoUpgradeItem()
    {
        if (IsMaterialEquipAnyEquipment())
        {
            WarnMaterialEquipAnyEquipment();
        }
        else
        {
            base.DoUpgradeItem();
        }
    }

	protected override void OnUpgradeItemServiceCallback(PlayerRO playerUpdate, int bonusUpgrade)
	{
		// The clone with a cleared iuid is taken before the base callback runs, and the animation
		// gets this clone rather than targetItem.
		PlayerItemRO targetItemCopy = targetItem.Clone();
		targetItemCopy.iuid = null;

		// Upgrade success
		UpgradeCharacterSceneController upgradeAnimation = UpgradeCharacterSceneController.Init(targetItemCopy, selectedItems, bonusUpgrade);
		upgradeAnimation.PlayScene();
		
		base.OnUpgradeItemServiceCallback(playerUpdate, bonusUpgrade);
	}

    protected override void InitSorting()
    {
        // Default order is level, highest first.
        itemList.InitSorting(sorting, CharacterSortingOptions.sort_level, SortingDirection.Descending);
    }

    protected override InventoryEntryButton CreateItemButton(PlayerItemRO item, GameObject container)
    {
        CharacterButton characterButton = CharacterButton.CreateObject(container);
        characterButton.SetItem(item);
        return characterButton;
    }

    protected override void SetupMaterialIcon(InventoryEntryButton button)
    {
        CharacterButton characterButton = button as CharacterButton;
        characterButton.hideInfo = true;
        // UpdateGraphic runs after hideInfo is set so the icon redraws with the info hidden.
        characterButton.UpdateGraphic();
    }

    protected override InventoryGrid CreateInventoryGrid(Transform parent)
    {
        LondonCharacterList characterList = BaseInventoryGridView.CreateNew<LondonCharacterList>(parent);
        return characterList;
    }

    protected override void OnItemSelectedItemChanged(List<SelectableItemTO> itemList)
    {
        base.OnItemSelectedItemChanged(itemList);
        // Every selection change tries to raise the finish event; RaiseOnFinishTutorial applies
        // the guards.
        RaiseOnFinishTutorial();
    }

	public void MoveToCharacter()
	{
		if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(UpgradeCharacterMainTutorial.TutorialKey))
		{
			StartCoroutine(MoveToCharacterAfterPause());
		}
	}

    /// <summary>
    /// Waits 0.2 s before scanning. The first pass takes the first unselected, allowed button whose
    /// item id equals TutorialSelectMaterialToUpgrade. Otherwise, mainCharacter becomes the first
    /// unselected selectable that is not the TutorialSelectTeammate id, and the second loop keeps
    /// the last allowed button that is absent from selectedItems.
    /// </summary>
    IEnumerator MoveToCharacterAfterPause(string characterToUpgrade = null)
    {
        yield return new WaitForSeconds(0.2f);
        InventoryEntryButton characterToUpgradeObject = null;
        tutorialCharacter = null;
        
        // Search in the all materials
        for (int i = 0; i < itemList.ItemButtons.Count; ++i)
        {
            SelectableItemTO playerItem = itemList.ItemButtons[i].Item;
            
            if (playerItem.isSelected || !IsAllowToUseAsMaterial(playerItem.item))
                continue;
            
            if (playerItem.item.itemInfo.id.Equals(GameConfig.Instance.TutorialSelectMaterialToUpgrade)){
                characterToUpgradeObject =  itemList.ItemButtons[i];
                break;
            }
        }
        
        if (characterToUpgradeObject == null)
        {
            // Search in the main character list 
            SelectableItemTO mainCharacter = null;
            foreach (SelectableItemTO item in itemList.SelectableItems)
            {
                if (item.isSelected || item.item.itemInfo.id.Equals(GameConfig.Instance.TutorialSelectTeammate))
                    continue;
                
                mainCharacter = item;
                break;
            }
            
            for (int i = 0; i < itemList.ItemButtons.Count; ++i)
            {
                SelectableItemTO playerItem = itemList.ItemButtons[i].Item;
                // There is no break here, so a later match overwrites an earlier one and the last
                // qualifying button wins.
                if (selectedItems.Find((SelectableItemTO item) => {return item == playerItem;}) != null || !IsAllowToUseAsMaterial(playerItem.item))
                    continue;
                characterToUpgradeObject =  itemList.ItemButtons[i];
            }
            
            if (characterToUpgradeObject != null)
            {
                // mainCharacter can still be null here when every selectable is selected or
                // carries the teammate id.
                itemList.CreateButtonEntry(characterToUpgradeObject, mainCharacter);
            }
        }
        
        // The data-loaded event is raised on both paths: after the scroll finishes when a
        // candidate exists, and immediately when none does.
        if (characterToUpgradeObject != null)
        {
            tutorialCharacter = characterToUpgradeObject.gameObject;
            itemList.MoveIntoView(characterToUpgradeObject, 0.15f, () =>
                                  {
                dialogEvents.RaiseDataLoadedEvent();
            });
        }
        else
        {
            dialogEvents.RaiseDataLoadedEvent();
        }
    }

    private void RaiseOnFinishTutorial()
    {
        // Fires only when there are subscribers and the coroutine has found a candidate.
        if (OnFinishTutorial != null && tutorialCharacter != null)
        {
            OnFinishTutorial(this, null);
        }
    }

    protected override void WarnUpgradingMaxLevel()
    {
        // During the main lesson the max-level warning is suppressed entirely.
        if (ApiHandleService<TutorialService>.Instance.IsLessonFinished(UpgradeCharacterMainTutorial.TutorialKey))
        {
            SimpleMessageDialog.ShowDialog(string.Empty, Util.GetWord("upgrade_max_level_character_warning", "Character have been reached max level"), null);
        }
    }
}
