/*
 * Stand-in for the Soomla store (Soomla.Store): the items of the store assets. Every currency
 * pack and good paid on the market is listed by its product id, its market item titled and
 * priced from the asset.
 */
using System.Collections.Generic;

namespace Soomla.Store {
	public static class StoreInfo {
		public static Dictionary<string, PurchasableVirtualItem> PurchasableItems = new Dictionary<string, PurchasableVirtualItem>();

		internal static void SetStoreAssets(IStoreAssets storeAssets) {
			PurchasableItems = new Dictionary<string, PurchasableVirtualItem>();
			var items = new List<PurchasableVirtualItem>();
			items.AddRange(storeAssets.GetCurrencyPacks());
			items.AddRange(storeAssets.GetGoods());
			foreach (PurchasableVirtualItem item in items) {
				PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
				if (market != null) {
					market.MarketItem.List(item.Name, item.Description);
					PurchasableItems[market.MarketItem.ProductId] = item;
				}
			}
		}

		internal static List<MarketItem> MarketItems() {
			var marketItems = new List<MarketItem>();
			foreach (PurchasableVirtualItem item in PurchasableItems.Values) {
				marketItems.Add(((PurchaseWithMarket)item.PurchaseType).MarketItem);
			}
			return marketItems;
		}
	}
}
