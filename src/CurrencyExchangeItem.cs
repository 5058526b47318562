/*
 * One row in the currency exchange list. SetupInfo gets the gem price from ExchangeCurrencyService
 * for the target amount and currency pair, fills the labels and icons, and binds the trade button
 * to Exchange. Exchange refuses with a red notification when the player's hard currency is below
 * that price. Otherwise it raises ExchangeClickEvent and sends the request; the callbacks raise
 * ExchangeEvent on success and ExchangeEndEvent on both outcomes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CurrencyExchangeItem : MonoBehaviour {
	public delegate void ExchangeHandler (int price, string productID);
	public event ExchangeHandler ExchangeEvent;
	public delegate void ExchangeClickHandler ();
	public event ExchangeClickHandler ExchangeClickEvent;
	public event ExchangeClickHandler ExchangeEndEvent;

	public Text productName;
	public Text productPrice;
	public Image sourceCurrencyIcon;
	public Text tradeText;
	public Text productCurrencyAmount;
	public Image targetCurrencyIcon;
	public Image productIcon;
	public Button tradeButton;

	/// <summary>
	/// amount, priceAmount and productID are stored by SetupInfo and read later by Exchange, so
	/// SetupInfo must run before any trade.
	/// </summary>
	private int amount;
	private int priceAmount;
	private string productID;

	public static CurrencyExchangeItem CreateItem (GameObject parent)
	{
		return Util.CreatePrefab<CurrencyExchangeItem>("DarkCurrencyExchangeItem", parent.transform);
	}

	public void SetupInfo (CurrencyExchangeProductVO product)
	{
		productName.text = Util.GetWord(product.title, product.title);

		amount = product.target_currency_amount;
		// The price is computed here from the amount and both currency types, not read from the
		// product.
		priceAmount = ApiHandleService<ExchangeCurrencyService>.Instance.CalculateHardCurrencyPrice(amount, product.target_currency_type, product.source_currency_type);
		productPrice.text = priceAmount + string.Empty;
        sourceCurrencyIcon.sprite = SpriteManager.Instance.GetImage(product.source_currency_icon, true);
		tradeText.text = Util.GetWord("trade_button", "Trade");
        productCurrencyAmount.text = amount + string.Empty;
        targetCurrencyIcon.sprite = SpriteManager.Instance.GetImage(product.target_currency_icon, true);
        productIcon.sprite = SpriteManager.Instance.GetImage(product.src, true);

        productID = product.id;

		tradeButton.onClick.AddListener(() => {
			Exchange();
		});
	}

    public void Exchange ()
	{
		// Compared with the price cached by SetupInfo; for example, with 40 gems and a price of 50
		// the message shows and no request is sent.
		if (BaseUserService.GetHardCurrency () < priceAmount) {
			Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("currency_exchange_insuficient_error", "You don't have enough gems!"), InGameNotificationManager.MessageColor.Red);
			return;
		}

		if (ExchangeClickEvent != null)
			ExchangeClickEvent();

		// Judging by their log lines, the first action runs on success and the second on failure.
		ExchangeCurrencyService.ExchangeCurrency(amount, productID, new Action[] {
			() => {
				ConsoleLog.Log("Exchange successed");
				if (ExchangeEvent != null)
					ExchangeEvent(priceAmount, productID);
				// On success all dialogs close before ExchangeEndEvent fires, so end listeners run
				// after the dialogs are gone.
				Utilities.GetDS().CloseAllDialogs();
				if (ExchangeEndEvent != null)
					ExchangeEndEvent();
			},
			() => {
				ConsoleLog.Log("Exchange failed");
				if (ExchangeEndEvent != null)
					ExchangeEndEvent();
			}
		});
	}
}
