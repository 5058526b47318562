/*
 * Stand-in for the Soomla store (Soomla.Store): an item paid for with real money on the market
 * (Google Play), as the product productId at price.
 */
namespace Soomla.Store {
	public class PurchaseWithMarket : PurchaseType {
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price) {
			MarketItem = new MarketItem(productId, price);
		}
	}
}
