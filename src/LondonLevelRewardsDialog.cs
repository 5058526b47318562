/*
 * Shows the results of a played level: score, coin, trophy and XP rewards, and one closed scroll
 * per character reward from the level result manager. Update reveals the scrolls one at a time
 * every chestOpenInterval seconds. A new character pauses the sequence and switches to the gacha
 * scene, and ContinueOpeningChests resumes it. Continue stays disabled until every scroll is
 * revealed. It may then show a first-win or level-up dialog before ReturnToWorldMap runs the
 * callback or loads the world map. SetLevelResultManger must be called before the dialog is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LondonLevelRewardsDialog : InfinityGridList
{
    public Text levelRewardsTitle;
    public Text scoreText;
    public Text scoreAmount;
    public Text coinRewards;
    public Text trophyRewards;
    public GameObject trophyObject;
    public GameObject scrollRewardsObject;

    //XP
    public Text XP;
    public Text XPRewards;

    public Text scrollRewardsTitle;
    public Button continueButton;

    private LevelResultManager levelResultManager;
    
    private System.Action callback ;
    /// <summary>
    /// Seconds since the last reveal step; it grows every frame and is reset only when a step runs.
    /// </summary>
    protected float countDown;
    /// <summary>
    /// Position of the next scroll to reveal; it equals allScrolls.Count once all are shown.
    /// </summary>
    protected int index;
    /// <summary>
    /// Gates the reveal loop; it is cleared when a new character sends play to the gacha scene and
    /// when the last scroll is reached.
    /// </summary>
    protected bool startOpen;
    protected List<ScrollRewardItem> allScrolls = new List<ScrollRewardItem>();
    protected float chestOpenInterval = 1.0f;

    public List<CharRewardResult> characterRewards = new List<CharRewardResult>();

    public static LondonLevelRewardsDialog Init()
    {
        return InfinityDialogAbstractClass.Init<LondonLevelRewardsDialog>(AppConfig.Instance.DialogSettings.simpleDialog, "LevelRewardsDialog");
    }

    public void SetLevelResultManger(LevelResultManager levelResultManager)
    {
        this.levelResultManager = levelResultManager;
    }

    public void SetCallback( System.Action callback )
    {
        this.callback = callback ;
    }

    public override void InitializeDialog()
    {
        // The shared dialog background is turned off before base initialization.
        dialogSet.dialogsBackground.gameObject.SetActive(false);

        base.InitializeDialog();
        FitToParent(GetComponent<RectTransform>());
        // The whole dialog set survives scene loads, so this dialog still exists after SwitchScene
        // to the gacha scene.
        DontDestroyOnLoad(dialogSet.gameObject);
    }

    protected override void Showing()
    {
        base.Showing();
        FillDialog();
    }

    public virtual void FillDialog()
    {
        EraseList(list.transform);
        var level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);

        levelRewardsTitle.text = Util.GetWord("level_rewards", "Level Rewards");

        scoreText.text = Util.GetWord("score", "Score:");
        scoreAmount.text = levelResultManager.Score.ToString();

        // Coin and trophy totals add the level's base reward to the chest amounts, e.g. reward_sc1
        // of 100 plus ChestSC1 of 50 shows 150.
        coinRewards.text = (level.reward_sc1 + levelResultManager.ChestSC1).ToString();
        trophyRewards.text = (level.reward_tp + levelResultManager.ChestTP).ToString();

        //XP
        XP.text = Util.GetWord( "exp", "XP" );
        XPRewards.text = level.reward_xp.ToString();

        scrollRewardsTitle.text = Util.GetWord("scroll_rewards", "Scroll Rewards");

        ShowTrophySection(level);
        // Replaces the initial empty list; a null result from the manager leads to the else branch
        // below.
        characterRewards = levelResultManager.characterRewards;

        if (characterRewards != null && characterRewards.Count > 0)
        {
            for (int i = 0; i < characterRewards.Count; i++) 
            {
                CharBaseInfoVO baseVO = GameContentService.Instance.GetCharBaseInfo(characterRewards[i].charID);
                ScrollRewardItem scrollRewardItem = ScrollRewardItem.CreateObject(list.transform);
                scrollRewardItem.isNew = characterRewards[i].isNew;
                // Rarity is set before SetCharacter; only Common and Rare change the scroll
                // sprite.
                scrollRewardItem.SetRarity(characterRewards[i].rarity);
                
                // fill scroll item with character portrait
                scrollRewardItem.SetCharacter(baseVO);
                scrollRewardItem.HideCharacter();

                allScrolls.Add(scrollRewardItem);
            }
            startOpen = true;
        }
        else
        {
            this.scrollRewardsObject.SetActive(false);
        }

        SetButton(this.continueButton, () => CloseDialog(level), Util.GetWord("text_button_continue", string.Empty));
        // Continue stays disabled until StartOpeningChests finds every scroll revealed.
        continueButton.interactable = false;
    }

    void ShowTrophySection(LevelVO level)
    {
        // The trophy row is hidden unless the level is an event level.
        if (!level.IsEvent)
        {
            this.trophyObject.SetActive(false);
        }
    }

    void Update()
    {
        StartOpeningChests();
    }

    public virtual void StartOpeningChests()
    {
        // With an interval of 1.0 and 0.016 s frames, a step runs on about every 63rd frame, since
        // 63 × 0.016 = 1.008 is the first total over 1.
        countDown += Time.deltaTime;
        if(startOpen && countDown > chestOpenInterval)
        {
            countDown = 0;

            // A new character is not revealed here and index is not advanced, so
            // ContinueOpeningChests later reveals this same scroll.
            if (allScrolls[index].isNew)
            {
                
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

            if ( index == allScrolls.Count)
			{
				startOpen = false;
            }
        }

        // Checked outside the timer so Continue is also enabled when there were no scrolls (0
        // equals 0).
        if (index == allScrolls.Count)
        {
            EnableContinueButton();
        }
    }

    /// <summary>
    /// Reactivates this object, reveals the scroll that triggered the gacha switch and moves past
    /// it. The timer restarts only if scrolls remain. It needs index to be below allScrolls.Count.
    /// </summary>
    public void ContinueOpeningChests()
    {
        gameObject.SetActive(true);
        allScrolls[index].ShowCharacter();
        index++;
        if (index < allScrolls.Count)
        {
            startOpen = true;
        }
    }

    void CloseDialog(LevelVO level)
    {
        // Hiding the button prevents a second press while a follow-up dialog is open.
        continueButton.gameObject.SetActive(false);
        
        // A first-win bonus takes priority over a level-up, so at most one follow-up dialog
        // appears, and closing it returns to the world map.
        if (levelResultManager.FirstTimeWin && level.reward_hc1_once > 0)//first time win
        {
            LondonCurrencyRewardDialog currencyReward = LondonCurrencyRewardDialog.Init(string.Empty);
            currencyReward.SetLevelResultManager(levelResultManager);
            currencyReward.SetButton(currencyReward.yesButton, currencyReward.Back, Util.GetWord("text_button_ok", string.Empty));
            currencyReward.Show();
            currencyReward.ClosedDialogEvent += ReturnToWorldMap;
            currencyReward.content.text = level.reward_hc1_once.ToString();
            currencyReward.title.text = Util.GetWord("first_win_bonus", "First Win Bonus!");
        }
        else if (levelResultManager.LevelUp)
        {
            LondonLevelUpDialog levelupDialog = LondonLevelUpDialog.Init(string.Empty);
            levelupDialog.Show();
            levelupDialog.ClosedDialogEvent += ReturnToWorldMap;
            levelupDialog.info.text = Util.GetWord("level_up", "Max energy increased and energy refilled");
            levelupDialog.title.text = Util.GetWord("level_result_lvup_title", "Level Up!");

            levelupDialog.content.text = levelResultManager.MaxStamina.ToString();

        }
        else
        {
            ReturnToWorldMap();
        }
    }

    public void ReturnToWorldMap()
    {
        // Closing every dialog in the set also closes this one.
        dialogSet.CloseAllDialogs(null);

        // A callback, such as QuitGame set by the chest rewards dialog, replaces the world map
        // scene switch.
        if (callback != null )
        {
            callback();
        }
        else 
        {
            SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap, false);            
        }
    }

    public void EnableContinueButton()
    {
        continueButton.interactable = true;
    }
}
