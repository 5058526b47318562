/*
 * Reuses the level rewards dialog to reveal characters won from the gacha. SetRewards turns the
 * gacha service's reward characters into results, and FillDialog adds one hidden scroll for each.
 * The inherited Update then reveals them one per interval. A new character hands off to the gacha
 * scene instead, and Continue calls ReturnToWorldMap directly.
 */
using UnityEngine;

public class LondonGachaRewardsDialog : LondonLevelRewardsDialog
{
    public static LondonGachaRewardsDialog Init()
    {
        return InfinityDialogAbstractClass.Init<LondonGachaRewardsDialog>(AppConfig.Instance.DialogSettings.simpleDialog, "GachaRewardsDialog");
    }
    
    public void SetRewards()
    {
        for (int i = 0; i < ApiHandleService<GachaService>.Instance.rewardCharacters.Count; i++)
        {
            CharRewardResult rwd = new CharRewardResult();
            rwd.charID = ApiHandleService<GachaService>.Instance.rewardCharacters[i].characterInfo.id;

            // A character is new when the inventory holds exactly one character with that id; with
            // zero or two or more it is marked not new.
            if (CSharpSingleton<InventoryService>.Instance.GetCharacters().FindAll(c => c.characterInfo.id == rwd.charID).Count == 1)
            {
                rwd.isNew = true;
            }
            else
            {
                rwd.isNew = false;
            }
            characterRewards.Add(rwd);
        }
    }

    protected override void Showing()
    {
        base.Showing();
        FillDialog();
    }

    public override void FillDialog()
    {
        EraseList(list.transform);
        // allScrolls is cleared along with the list so that index positions in StartOpeningChests
        // line up with the new scroll items.
        allScrolls.Clear();

        scrollRewardsTitle.text = Util.GetWord("scroll_rewards", "Scroll Rewards");

        if (characterRewards != null && characterRewards.Count > 0)
        {
            for (int i = 0; i < characterRewards.Count; i++)
            {
                CharBaseInfoVO baseVO = GameContentService.Instance.GetCharBaseInfo(characterRewards[i].charID);
                ScrollRewardItem scrollRewardItem = ScrollRewardItem.CreateObject(list.transform);
                scrollRewardItem.isNew = characterRewards[i].isNew;
                
                // fill scroll item with character portrait
                scrollRewardItem.SetCharacter(baseVO);
                // Scrolls start closed, with the character hidden until revealed.
                scrollRewardItem.HideCharacter();
                
                allScrolls.Add(scrollRewardItem);
            }
            startOpen = true;
        }
        else
        {
            // With no character rewards, the scroll section is hidden and no reveal sequence
            // starts.
            this.scrollRewardsObject.SetActive(false);
        }

        SetButton(this.continueButton, () => ReturnToWorldMap(), Util.GetWord("text_button_continue", string.Empty));
        continueButton.interactable = false;
    }

    /// <summary>
    /// Runs each frame from the inherited Update. After chestOpenInterval seconds it reveals the
    /// scroll at index. For a new character it switches to the gacha scene instead and pauses the
    /// sequence without advancing index.
    /// </summary>
    public override void StartOpeningChests()
    {
        countDown += Time.deltaTime;
        if (startOpen && countDown > chestOpenInterval)
        {
            countDown = 0;

            if (allScrolls[index].isNew)
            {

                // Narrowing rewardCharacters to this one id leaves the gacha service holding only
                // this character, and equipment rewards are cleared.
                ApiHandleService<GachaService>.Instance.rewardCharacters = ApiHandleService<GachaService>.Instance.rewardCharacters.FindAll(c => c.characterInfo.id == characterRewards[index].charID);
                ApiHandleService<GachaService>.Instance.rewardEquipments = null;

                SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGacha, false);
                startOpen = false;
            }
            else
            {
                allScrolls[index].ShowCharacter();
                index++;
            }

            if (index == allScrolls.Count)
            {
                startOpen = false;
            }
        }

        // Checked every frame, so Continue is enabled once index reaches the count, including with
        // no scrolls, where both are 0.
        if (index == allScrolls.Count)
        {
            EnableContinueButton();
        }
    }
}
