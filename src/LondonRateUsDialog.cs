/*
 * Rate-us prompt with rate, no and later buttons. It blocks background taps while open and
 * restores them on close, and it fills the localized texts on each Showing. The player's choice is
 * recorded in a local RateUsDialog file: rating or refusing marks the prompt as shown, while later
 * stores the login day on which it may appear again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonRateUsDialog : LondonRibbonFrameDialog
{
    public Button rateButton;
    public Text rateButtonText;
    public Button noRateButton;
    public Text noRateButtonText;
    public Button laterButton;
    public Text laterButtonText;
    
    string storeLink;     

    public static LondonRateUsDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonRateUsDialog>(LondonRateUsDialog.layoutPrefabName, ds, "LondonRateUsDialog");
    }

    public static LondonRateUsDialog Init(string contentPrefab = "")
    {
        return Init<LondonRateUsDialog>(LondonRateUsDialog.layoutPrefabName, "LondonRateUsDialog");
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();
        
        this.dialogSet.dialogsBackground.interactable = false;
    }

    public override void Closed()
    {
        base.Closed();
        this.dialogSet.dialogsBackground.interactable = true;
    }

    protected override void Showing()
    {
        base.Showing();
        this.FillDialog();
    }

    void FillDialog()
    {
        this.title.text = Util.GetWord("rate_us_title", "Rate your experience!");
        this.content.text = Util.GetWord("rate_us_content", "If you enjoy Blades of Revenge, giving us 5-stars will help us release more new contents in the future!");

        this.rateButtonText.text = Util.GetWord("text_button_yes", "Yes");
        this.noRateButtonText.text = Util.GetWord("text_button_no", "No");
        this.laterButtonText.text = Util.GetWord("rate_us_later", "Later");

        // Removing the listeners first keeps each button to a single handler when the dialog is
        // shown again.
        this.rateButton.onClick.RemoveAllListeners();
        this.noRateButton.onClick.RemoveAllListeners();
        this.laterButton.onClick.RemoveAllListeners();

        this.rateButton.onClick.AddListener(delegate { ReDirectToStore(); });
        this.noRateButton.onClick.AddListener(delegate { this.SaveAndDestroy(); });
        this.laterButton.onClick.AddListener(delegate { this.RateLater(); });
    }

    /// <summary>
    /// The store page opens only when a URL is configured, but the prompt is marked shown and
    /// destroyed either way.
    /// </summary>
    void ReDirectToStore()
    {
        this.storeLink = GameConfig.Instance.GooglePlayStoreURL;
        if (!string.IsNullOrEmpty(this.storeLink))
        {
            Application.OpenURL(this.storeLink);
        }
        
        this.SaveAndDestroy();
    }

    void SaveAndDestroy()
    {
        this.SaveDialogShown();
        this.DestroyDialog();
    }
    /// <summary>
    /// The next show day is total login days plus the configured interval, so 12 days with an
    /// interval of 3 stores 15. The shown flag is left unset.
    /// </summary>
    void RateLater()
    {
        Singleton<LocalDataService>.Instance.SetValueToFile("RateUsDialogShowDay", this.GetTotalLoginDays() + GameConfig.Instance.RateUsDialogShowDaysInterval, "RateUsDialog", LocalFileMode.Update);
        this.DestroyDialog();
    }

    /// <summary>
    /// The flag is written both to the local file and to the player service, so the in-memory state
    /// matches what was saved.
    /// </summary>
    void SaveDialogShown()
    {
        Singleton<LocalDataService>.Instance.SetValueToFile("RateUsDialogShown", true, "RateUsDialog", LocalFileMode.Update);
        ApiHandleService<PlayerService>.Instance.RateUsDailogShown = true;
    }
    
    /// <summary>
    /// Fractional values round down, so 4.9 becomes 4.
    /// </summary>
    int GetTotalLoginDays()
    {
        return Mathf.FloorToInt(ApiHandleService<PlayerService>.Instance.player.stat.total_login_days);
    }
}
