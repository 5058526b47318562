/*
 * Shop row for one in-app product. SetupItem fills in the name, gem amounts, icon and gift points,
 * then wires the buy button. Until the IAP service reports updated prices, the button shows a
 * plain Buy label and has no listener. After that it shows the market price and starts a purchase
 * through BuyItem, which first checks that billing is supported.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPItem : MonoBehaviour {
	public Text productName;
	public Text productPrice;
	public Text productCurrency;
    public Text productCurrencyPromo;
    public Text giftPointText;
    public GameObject Stroke;
	public Image  productIcon;
	public Button buyButton;

	private IAPVO product;

    public delegate void BuyProductHandler(string productID); 
	public event BuyProductHandler BuyProductEvent;

	public IAPVO Product {
		get {
			return product;
		}
	}

	public static IAPItem CreateItem (GameObject parent) {
		return Util.CreatePrefab <IAPItem>("DarkIAPItem", parent.transform);
	}

	public void SetupItem(IAPVO product) {
		this.product = product;
		productName.text = Util.GetWord(product.title, product.title);
		productCurrency.text = product.gems_value + "";
		productIcon.sprite = SpriteManager.Instance.GetImage(product.src);

        SetPromoCurrency(product.gemsPromoValue);
		SetButton();

        giftPointText.text = string.Format(Util.GetWord("get_gift_point_amount", "Get {0} Gift points"), product.gift_point);
	}

	public void SetButton() {
		// Clearing listeners first lets SetButton run again, for example after prices update,
		// without stacking purchase handlers.
		buyButton.onClick.RemoveAllListeners();
		if (!Singleton<IAPService>.Instance.IsPricesUpdated) {
			productPrice.text = Util.GetWord("text_button_buy", "Buy");
		} else {
			// Prices come in millionths of the currency unit, so 1990000 micros with code USD
			// shows "USD 1.99".
			productPrice.text = product.MarketCurrencyCode + " " + (product.MarketPriceMicros / 1000000.0).ToString();
			buyButton.onClick.AddListener(() => {
				BuyItem(product.offerId);
			});
		}
	}

    void SetPromoCurrency(int promoValue) {
        // With a promo amount, the regular amount shrinks to 70% beside the stroke graphic and the
        // promo value is shown; zero or less restores full size and hides both.
        if (promoValue > 0) {
            Stroke.SetActive(true);
            productCurrency.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            productCurrencyPromo.gameObject.SetActive(true);
            productCurrencyPromo.text = promoValue + "";
        } else {
            Stroke.SetActive(false);
            productCurrency.transform.localScale = Vector3.one;
            productCurrencyPromo.gameObject.SetActive(false);
        }
    }

	public void BuyItem(string offerId = "") {
		if (!Singleton<IAPService>.Instance.IsBillingSupported) {
            string msg = "billing_error_android";
            Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord (msg, msg), InGameNotificationManager.MessageColor.Red);

			return;
		}
		// Listeners receive the product id even when it is empty; the purchase call itself is made
		// only for a non-empty id.
		if (BuyProductEvent != null) {
			BuyProductEvent(product.product_id);
		}

		if (!string.IsNullOrEmpty(product.product_id)) {
			Singleton<IAPService>.Instance.BuyItem(product.product_id, offerId);
		}
	}
}
