/*
 * Drives the gacha reveal's UI: name, element icon, star row, tap hint and a horizontal strip of
 * reward buttons. SetItemScrolls builds one button per reward, characters first and then
 * equipments, and records the strip's start position. Each UpdateUI sets the state to
 * CharacterRevealing. With more than one reward it reveals the next button and slides the strip
 * one slot left; with a single reward it hides the top bar. ChangeState(RevealFinished) hides the
 * top bar and shows the tap hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaUIController : MonoBehaviour
{
    /// <summary>
    /// Index of the next button to reveal; it advances once per multi-reward UpdateUI, so it tracks
    /// the scene's rewardIndex only if UpdateUI runs once per reward.
    /// </summary>
    private int index;
    /// <summary>
    /// Units per frame, not per second: a 194 unit shift takes four frames (50, 100, 150, 194).
    /// </summary>
    private float scrollMoveSpeed = 50;
    /// <summary>
    /// One slot's shift to the left for each revealed reward.
    /// </summary>
    private Vector2 distance = new Vector2(-194, 0f);
    private Vector2 targetPosition;
    private GachaState gachaState;
    public Text tapToContinue;
    public GameObject topBar;
    public StarController[] stars;
    public ElementSpritePair[] elementIconSprites;
    public GameObject itemList;
    public Image element;
    public Text name;
    private List<InventoryEntryButton> itemButtons = new List<InventoryEntryButton>();

    public enum GachaState
    {
        CharacterRevealing,
        RevealFinished
    }

    /// <summary>
    /// itemCount repeats the scene's count of characters plus equipments, so scrolling happens
    /// exactly when the strip was built.
    /// </summary>
    public void UpdateUI(PlayerItemRO rewardItem)
    {
        ChangeState(GachaState.CharacterRevealing);

        int itemCount = 0;

        if (ApiHandleService<GachaService>.Instance.rewardCharacters != null)
        {
            itemCount += ApiHandleService<GachaService>.Instance.rewardCharacters.Count;
        }
            
        if (ApiHandleService<GachaService>.Instance.rewardEquipments != null)
        {
            itemCount += ApiHandleService<GachaService>.Instance.rewardEquipments.Count;
        }

        // Each call reveals one button and starts one slide.
        if (itemCount > 1)
        {
            StartCoroutine(MoveToNextScroll());
        }
        else
        {
            ShowTopBar(false);
        }

        UpdateTapToContinueText();
        UpdateStars(rewardItem);

        PlayerCharacterRO characterRo = rewardItem as PlayerCharacterRO;
        PlayerEquipmentRO equipmentRo = rewardItem as PlayerEquipmentRO;

        if (characterRo != null)
        {
            UpdateElement(characterRo.characterInfo.elemental);
            name.text = characterRo.characterInfo.Name;
        }

        if (equipmentRo != null)
        {
            element.sprite = SpriteManager.Instance.EmptySprite;
            name.text = equipmentRo.equipmentInfo.Name;
        }
    }

    void ShowTopBar(bool value)
    {
        topBar.SetActive(value);
    }

    void ShowTapToContinue(bool value)
    {
        tapToContinue.enabled = value;
    }

    public void ChangeState(GachaState gachaState)
    {
        this.gachaState = gachaState;
        switch (gachaState)
        {
            case GachaState.RevealFinished:
                ShowTopBar(false);
                ShowTapToContinue(true);
                break;
        }
    }

    public GachaState GetState()
    {
        return gachaState;
    }

    /// <summary>
    /// Captures the strip's position before clearing it, so later slides are measured from here.
    /// Every button is stripped to a bare, unclickable scroll icon, and equipments also hide their
    /// amount.
    /// </summary>
    public void SetItemScrolls()
    {
        targetPosition = itemList.GetComponent<RectTransform>().anchoredPosition;
        Util.EraseList(itemList.transform);

        if (ApiHandleService<GachaService>.Instance.rewardCharacters != null)
        {
            foreach (PlayerCharacterRO c in ApiHandleService<GachaService>.Instance.rewardCharacters)
            {
                CharacterButton spawnForm = CharacterButton.CreateObject(itemList);
                spawnForm.SetItem(c);
                itemButtons.Add(spawnForm);
                spawnForm.hideInfoIcon = true;
                spawnForm.UpdateGraphic();
                spawnForm.HideLevelBackground();
                spawnForm.title.gameObject.SetActive(false);
                spawnForm.maxLevelText.gameObject.SetActive(false);
                spawnForm.starContainer.gameObject.SetActive(false);
                spawnForm.lockIcon.gameObject.SetActive(false);
                spawnForm.SetAsScroll();
                spawnForm.MakeUnclickable();
            }
        }

        if (ApiHandleService<GachaService>.Instance.rewardEquipments != null)
        {
            foreach (PlayerEquipmentRO c in ApiHandleService<GachaService>.Instance.rewardEquipments)
            {
                EquipmentButton spawnForm = EquipmentButton.CreateObject(itemList);
                spawnForm.SetItem(c);
                itemButtons.Add(spawnForm);
                spawnForm.UpdateGraphic();
                spawnForm.HideLevelBackground();
                spawnForm.title.gameObject.SetActive(false);
                spawnForm.maxLevelText.gameObject.SetActive(false);
                spawnForm.starContainer.gameObject.SetActive(false);
                spawnForm.lockIcon.gameObject.SetActive(false);
                spawnForm.amount.gameObject.SetActive(false);
                spawnForm.SetAsScroll();
                spawnForm.MakeUnclickable();
            }
        }
    }

    #region Lifecycle
    /// <summary>
    /// The target accumulates instead of being read from the current position. If NextReward stops
    /// a slide midway, the next slide still ends exactly on its slot. MoveTowards never overshoots,
    /// so the loop ends when the position equals the target.
    /// </summary>
    IEnumerator MoveToNextScroll()
    {
        targetPosition += distance;
        itemButtons[index].Reveal();
        ++index;

        while (targetPosition != itemList.GetComponent<RectTransform>().anchoredPosition)
        {
            itemList.GetComponent<RectTransform>().anchoredPosition = Vector2.MoveTowards(itemList.GetComponent<RectTransform>().anchoredPosition, targetPosition, scrollMoveSpeed);
            yield return null;
        }
    }
    #endregion


    #region Reward Info
    /// <summary>
    /// Shows max(stars, max_stars) slots and fills the first stars of them. For example, 3 stars
    /// with max 5 shows 5 slots with 3 filled; 6 stars with max 5 shows 6.
    /// </summary>
    private void UpdateStars(PlayerItemRO itemRO)
    {
        if (stars == null)
        {
            ConsoleLog.LogWarning("Missing Star in Items dialog");
            return;
        }

        if (itemRO == null)
        {
            ConsoleLog.LogWarning("Missing Item in Items dialog");
            return;
        }

        int filledStar = itemRO.itemInfo.stars;

		int maxStars = Mathf.Max(filledStar, itemRO.itemInfo.max_stars);
        List<StarController> filledStars = new List<StarController>();

        for (int i = 0; i < this.stars.Length; ++i)
        {
            this.stars[i].HideFilledStar();
            bool star = i < maxStars;
            bool filled = i < filledStar;
            this.stars[i].gameObject.SetActive(star);

            if (star && filled)
            {
                filledStars.Add(this.stars[i]);
            }
        }

        StartCoroutine(AnimateStars(filledStars));
    }

    /// <summary>
    /// Waits a frame, then shows each filled star 0.2s apart.
    /// </summary>
    IEnumerator AnimateStars(List<StarController> filledStars)
    {
        yield return null;
        for (int i = 0; i < filledStars.Count; ++i)
        {
            filledStars[i].ShowStars();
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }

    void UpdateTapToContinueText()
    {
        // Localized text with an English fallback.
        tapToContinue.text = Util.GetWord("tap_to_close", "Tap to Continue...");
    }
    #endregion

    #region ElementalSprite
    private void UpdateElement(ElementalTypes element)
    {
        // Looks up the icon in the same pairs the scene uses for elemental effects.
        this.element.sprite = ElementSpritePair.GetSpriteByElement(element, elementIconSprites);
    }
    #endregion
}
