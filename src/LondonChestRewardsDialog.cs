/*
 * Shows one item per entry in allChestsRewards each time the dialog is showing, with Continue
 * disabled until a chest item reports its animation ended. Continue destroys this dialog and opens
 * the level rewards dialog. It hands that dialog the stored level result manager and the gameplay
 * manager's QuitGame as its callback. SetReferences therefore has to be called before Continue is
 * pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LondonChestRewardsDialog : InfinityGridList
{
    public Text chestTitle;
    public Button continueButton;

    private LevelResultManager levelResultManager;
    private GameplayManager gameplayManager;
    private List<ChestRewardItem> allChests = new List<ChestRewardItem>();

    public List<ChestReward> allChestsRewards = new List<ChestReward>();
    public bool test;

    public static LondonChestRewardsDialog Init(MainDialogsSet ds)
    {
        return InfinityDialogAbstractClass.Init<LondonChestRewardsDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, "ChestRewardsDialog");
    }

    public static LondonChestRewardsDialog Init()
    {
        return InfinityDialogAbstractClass.Init<LondonChestRewardsDialog>(AppConfig.Instance.DialogSettings.simpleDialog, "ChestRewardsDialog");
    }

    public void SetReferences(LevelResultManager levelResultManager, GameplayManager gameplayManager)
    {
        this.levelResultManager = levelResultManager;
        this.gameplayManager = gameplayManager;
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();
        FitToParent(GetComponent<RectTransform>());
    }

    protected override void Showing()
    {
        base.Showing();
        FillDialog();
    }

    void FillDialog()
    {
        // In test mode nine SoftCurrency1 chests worth 50 each are appended on every fill.
        if (test == true)
        {
            for (int i = 0; i < 9; i++)
            {
                ChestReward chest = new ChestReward();
                chest.chestType = ChestTypeEnum.SoftCurrency1Chest;
                chest.rewardAmount = 50;
                allChestsRewards.Add(chest);
            }

        }
        
        // Existing items under the list are erased before new ones are created.
        EraseList(list.transform);

        chestTitle.text = Util.GetWord("chest_rewards", "Chest Rewards");

        for (int i = 0; i < allChestsRewards.Count; i++)
        {
            ChestRewardItem crItem = ChestRewardItem.CreateObject(list);
            // Chest items are scaled up to 1.75 on each axis.
            crItem.transform.localScale = new Vector3(1.75f, 1.75f, 1.75f);            
            crItem.SetChestImage(allChestsRewards[i].chestType);
            crItem.amount.text = allChestsRewards[i].rewardAmount.ToString();
            // The first chest whose animation ends enables Continue.
            crItem.chestAnimationEnded += EnableContinueButton;
            allChests.Add(crItem);
        }
        
        SetButton(continueButton, () => ShowLevelRewards(), Util.GetWord("text_button_continue", "Continue"));
        continueButton.interactable = false;
    }

    void ShowLevelRewards()
    {
        DestroyDialog();        
        LondonLevelRewardsDialog levelRewards = LondonLevelRewardsDialog.Init();
        levelRewards.SetLevelResultManger(levelResultManager);
        // QuitGame replaces the level rewards dialog's default world map switch.
        levelRewards.SetCallback(gameplayManager.QuitGame);
        levelRewards.Show();
    }

    public void EnableContinueButton()
    {
        continueButton.interactable = true;
    }
}
