/*
 * Stand-in for the Soomla store (Soomla.Store): a product as the market lists it. There is no
 * market here: the listing comes from the store assets (StoreInfo), priced in US dollars.
 */
using System;
using System.Globalization;

namespace Soomla.Store {
	public class MarketItem {
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency;
		public string MarketTitle;
		public string MarketDescription;
		public string MarketCurrencyCode;
		public long MarketPriceMicros;

		public MarketItem(string productId, double price) {
			ProductId = productId;
			Price = price;
		}

		internal void List(string title, string description) {
			MarketTitle = title;
			MarketDescription = description;
			MarketCurrencyCode = "USD";
			MarketPriceAndCurrency = "$" + Price.ToString("0.00", CultureInfo.InvariantCulture);
			MarketPriceMicros = (long)Math.Round(Price * 1000000);
		}
	}
}
