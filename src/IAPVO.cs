using Soomla.Store;

/// <summary>
/// A product of the in-app store from the CMS (iap_product), with the price the market lists for
/// it once the store has refreshed. title and description are word keys.
/// </summary>
public class IAPVO
{
	public string product_id;
	public string title;
	public string description;
	public string src;
	public int gems_value;
	public int gift_point;
	public double dollar_value;
	/// <summary>
	/// 1 for a pack shown only with special offers, 0 for a normal pack.
	/// </summary>
	public int special_offer;

	public string offerId;
	public int gemsPromoValue;

	/// <summary>
	/// The market's price in micros (1,000,000 a currency unit).
	/// </summary>
	public long Price;
	public string MarketCurrencyCode;
	public long MarketPriceMicros;

	public IAPVO()
	{
	}

	public IAPVO(MarketItem item)
	{
		product_id = item.ProductId;
		SetMarketItem(item);
	}

	public virtual string Name
	{
		get { return Util.GetWord(title, title); }
	}

	public virtual string Description
	{
		get { return Util.GetWord(description, description); }
	}

	protected void SetMarketItem(MarketItem item)
	{
		MarketCurrencyCode = item.MarketCurrencyCode;
		MarketPriceMicros = item.MarketPriceMicros;
		Price = item.MarketPriceMicros;
	}

	/// <summary>
	/// Takes the market's price of the same product.
	/// </summary>
	public void SetIAPMarket(IAPVO market)
	{
		if (market == null)
		{
			return;
		}
		Price = market.Price;
		MarketCurrencyCode = market.MarketCurrencyCode;
		MarketPriceMicros = market.MarketPriceMicros;
	}
}
