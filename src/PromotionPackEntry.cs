/*
 * One row in a promotion pack list, spawned from the "DarkPackagePromotionEntry" prefab by Init.
 * SetupInfo fills the title, the gift-point line, the optional description button and the purchase
 * button from a pack. SetButton asks the IAP service whether prices are known. BuyPackage is the
 * purchase path: it checks billing support, notifies BuyProductEvent subscribers with this entry,
 * and then asks the IAP service to buy the pack's product id.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromotionPackEntry : MonoBehaviour
{
    public Text titleText;
    public Text priceText;
    public Text giftPointText;
    public Button purchaseButton;
    public Button descriptionButton;
    public Image posterImage;

    private PromotionPackVO promotionPack;

    public static PromotionPackEntry Init(Transform parent)
    {
        return Util.CreatePrefab<PromotionPackEntry>("DarkPackagePromotionEntry", parent);
    }

    public PromotionPackVO PromotionPack
    {
        get
        {
            return promotionPack;
        }
    }

    public void SetupInfo(PromotionPackVO promotionPack)
    {
        this.promotionPack = promotionPack;
        this.titleText.text = promotionPack.Name;

        // Hidden first and shown only for a non-empty description, so a repeated SetupInfo for a
        // pack without one never leaves the button visible.
        this.descriptionButton.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(promotionPack.Description))
        {
            this.descriptionButton.gameObject.SetActive(true);
            this.descriptionButton.onClick.RemoveAllListeners();
            this.descriptionButton.onClick.AddListener(this.OpenDescriptionDialog);
        }

        this.purchaseButton.onClick.RemoveAllListeners();
        this.purchaseButton.onClick.AddListener(this.BuyPackage);
        this.SetButton();

        this.giftPointText.text = string.Format(Util.GetWord("get_gift_point_amount", "Get {0} Gift points"), promotionPack.gift_point);
    }

    /// <summary>
    /// Before store prices are loaded, the button reads "Buy" and gets no click listener;
    /// afterwards it shows the store price and buys on click. Example: MarketPriceMicros 1990000
    /// divided by 1000000.0 gives 1.99, shown after the currency code.
    /// </summary>
    public void SetButton()
    {
        this.purchaseButton.onClick.RemoveAllListeners();

        if (!IAPService.Instance.IsPricesUpdated)
        {
            this.priceText.text = Util.GetWord("text_button_buy", "Buy");
        }
        else
        {
            this.priceText.text = this.promotionPack.MarketCurrencyCode + " " + (promotionPack.MarketPriceMicros / 1000000.0).ToString();
            this.purchaseButton.onClick.AddListener( () => { this.BuyPackage(); });
        }
    }

    private void OpenDescriptionDialog()
    {
        SimpleMessageDialog.ShowDialog(string.Empty, promotionPack.Description);
    }

    public delegate void PurchaseResultHandler(PromotionPackEntry entry);
    public event PromotionPackEntry.PurchaseResultHandler BuyProductEvent;
    public void BuyPackage()
    {
        // Without billing support, a red notification is shown and neither the event nor the store
        // call happens.
        if (!IAPService.Instance.IsBillingSupported)
        {
            string text = "billing_error_android";

            InGameNotificationManager.Instance.ShowMessage(Util.GetWord(text, text), InGameNotificationManager.MessageColor.Red);
            return;
        }

        // Subscribers hear about the attempt before the store purchase starts, even when
        // product_id is empty.
        if (this.BuyProductEvent != null)
        {
            this.BuyProductEvent(this);
        }

        // An empty product id skips the store call.
        if (!string.IsNullOrEmpty(promotionPack.product_id))
        {
            IAPService.Instance.BuyPackage(promotionPack.product_id);
        }
    }
}
