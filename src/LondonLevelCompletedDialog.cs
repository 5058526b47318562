/*
 * Level-completed results dialog that keeps running fame, coins, XP and trophy totals and shows
 * them through counter animations. InitializeDialog hides the reward containers. Showing fills the
 * localized labels and plays the completion sound. Shown reveals the containers and pushes the
 * current totals to the counters. The reward setters add to their totals rather than replace them,
 * and MakeDialogClickable later turns the background blocker into a one-shot tap that closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonLevelCompletedDialog : LondonBaseDialog
{
    public static string dialogPrefabName = "LevelCompletedDialog";

    public Text fameText;
    public Text fameAmountText;
    int fameAmount;
    /// <summary>
    /// The setter adds the assigned value to the running total, so setting 50 and then 30 leaves
    /// FameAmount at 80. Coins, XP and trophies behave the same way.
    /// </summary>
    public int FameAmount
    {
        get { return this.fameAmount; }
        set
        {
            this.fameAmount += value;
            this.UpdateAmounts();
        }
    }

    public Text fameAmountFromFriendHelperText;
    public GameObject fameFromFriendHelperWrapper;
    int fameAmountFromFriendHelper;
    /// <summary>
    /// Unlike the other amounts, this one replaces its value. A value of zero or below hides the
    /// friend-helper row and skips the counter update.
    /// </summary>
    public int FameAmountFromFriendHelper
    {
        get { return this.fameAmountFromFriendHelper; }
        set
        {
            this.fameAmountFromFriendHelper = value;
            if (this.fameAmountFromFriendHelper > 0)
            {
                fameFromFriendHelperWrapper.SetActive(true);
                this.UpdateAmounts();
            }
            else
            {
                fameFromFriendHelperWrapper.SetActive(false);
            }
        }
    }

    public Text coinsText;
    public Text coinsAmountText;
    int coinsAmount;
    public int CoinsAmount
    {
        get { return this.coinsAmount; }
        set
        {
            this.coinsAmount += value;
            this.UpdateAmounts();
        }
    }

    public Text xpText;
    public Text xpAmountText;
    int xpAmount;
    public int XpAmount
    {
        get { return this.xpAmount; }
        set
        {
            this.xpAmount += value;
            this.UpdateAmounts();
        }
    }

    public Text trophyText;
    public Text trophyAmountText;
    int trophyAmount;
    public int TrophyAmount
    {
        get { return this.trophyAmount; }
        set
        {
            this.trophyAmount += value;
            this.UpdateAmounts();
        }
    }

    public Text levelText;
    public Text completedText;
    public Text clickToCloseText;
    public LevelCompletedChestItem bronzeChest;
    public LevelCompletedChestItem silverChest;
    public LevelCompletedChestItem goldenChest;
    public GameObject swordsAndShieldContainer;
    public GameObject scoreCoinsXPContainer;
    /// <summary>
    /// Both overloads load the LevelCompletedDialog prefab with no content prefab; this one
    /// attaches the dialog to the given dialog set.
    /// </summary>
    public static LondonLevelCompletedDialog Init(MainDialogsSet ds)
    {
        LondonLevelCompletedDialog newDialog = Init<LondonLevelCompletedDialog>(LondonLevelCompletedDialog.dialogPrefabName, ds, string.Empty);

        return newDialog;
    }

    public static LondonLevelCompletedDialog Init()
    {
        LondonLevelCompletedDialog newDialog = Init<LondonLevelCompletedDialog>(LondonLevelCompletedDialog.dialogPrefabName, string.Empty);

        return newDialog;
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();

        this.swordsAndShieldContainer.SetActive(false);
        this.scoreCoinsXPContainer.SetActive(false);
    }

    protected override void Showing()
    {
        base.Showing();
        FillDialog();
        
        Singleton<SoundManager>.Instance.PlayFx("LevelComplete");
    }


    /// <summary>
    /// The tap-to-close text starts disabled and appears only once MakeDialogClickable runs.
    /// </summary>
    public virtual void FillDialog()
    {
        fameText.text = Util.GetWord("fame", "Fame");
        xpText.text = Util.GetWord("exp", "XP");
        clickToCloseText.text = Util.GetWord("tap_to_close", "Tap to Continue...");
        clickToCloseText.enabled = false;
	}

    protected override void Shown()
    {
        base.Shown();

        // Amounts set earlier may have been skipped while the fame counter was inactive, so the
        // totals are pushed again here.
        UpdateAmounts();
        ShowUIElements();
    }

    void ShowUIElements()
    {
        this.swordsAndShieldContainer.SetActive(true);
        this.scoreCoinsXPContainer.SetActive(true);
    }

    /// <summary>
    /// Clearing the listeners before adding means only this callback is attached. The handler
    /// removes itself first, so one tap fires the callback once. With no blocker, only the prompt
    /// text is enabled.
    /// </summary>
    public void MakeDialogClickable(System.Action callback)
    {
        clickToCloseText.enabled = true;
        
        if (dialogBlocker != null)
        {
            dialogBlocker.raycastTarget = true;
            Button dialogBlockerButton = dialogBlocker.GetComponent<Button>();
            dialogBlockerButton.interactable = true;
            dialogBlockerButton.onClick.RemoveAllListeners();
            dialogBlockerButton.onClick.AddListener(delegate
            {
                dialogBlockerButton.onClick.RemoveAllListeners();
                callback();
            });
        }
	}

    /// <summary>
    /// Nothing is updated while fameAmountText is not active and enabled. The friend-helper counter
    /// updates only for a positive amount.
    /// </summary>
    void UpdateAmounts()
    {
        if (fameAmountText.IsActive())
        {
            fameAmountText.GetComponent<TextCounterAnimation>().UpdateNumber(this.FameAmount);
            if (fameAmountFromFriendHelper > 0)
            {
                fameAmountFromFriendHelperText.GetComponent<TextCounterAnimation>().UpdateNumber(this.FameAmountFromFriendHelper);
            }
            coinsAmountText.GetComponent<TextCounterAnimation>().UpdateNumber(this.CoinsAmount);
            xpAmountText.GetComponent<TextCounterAnimation>().UpdateNumber(this.XpAmount);
            trophyAmountText.GetComponent<TextCounterAnimation>().UpdateNumber(this.TrophyAmount);
        }
    }
}
