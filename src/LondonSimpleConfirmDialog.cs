/*
 * Generic dark confirm dialog with a title and description from the caller, plus an optional price
 * line shown with a gem or coin icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonSimpleConfirmDialog : LondonBaseConfirmDialog
{
    public enum DialogCurrency
    {
        None,
        SoftCurrency1,
        HardCurrency
    }

    [Header("Confirm Dialog")]
    public Text descriptionText;
    public GameObject currencyContainer;
    public Image currencyImage;
    public Text priceText;
    private string title;

    protected override string TitleText
    {
        get
        {
            return this.title;
        }
    }

    public new static LondonSimpleConfirmDialog ShowForResult(string title, string description, OnConfirmResultHandler resultHandler)
    {
        // Opened with a null dialog set; the title and description are applied to the returned
        // instance after it is created.
        LondonSimpleConfirmDialog dialog = LondonBaseConfirmDialog.ShowForResult<LondonSimpleConfirmDialog>(null, "DarkConfirmDialog", resultHandler);
        dialog.title = title;
        dialog.descriptionText.text = description;
        return dialog;
    }

    public void SetCurrencyInfo(DialogCurrency currency, int price = 0)
    {
        // None hides the price block; HardCurrency uses the gem icon and every other value the
        // coin icon, so SoftCurrency1 with price 250 shows a coin and the text 250.
        if (currency == DialogCurrency.None)
        {
            this.currencyContainer.SetActive(false);
            return;
        }

        if (currency == DialogCurrency.HardCurrency)
        {
            this.currencyImage.sprite = SpriteManager.Instance.GetImage("gem");
        }
        else
        {
            this.currencyImage.sprite = SpriteManager.Instance.GetImage("coin");
        }

        this.priceText.text = price.ToString();
    }
}
