/*
 * Stand-in for the Soomla store (Soomla.Store): the billing service. There is no market here:
 * Initialize lists the store assets (StoreInfo), reports billing supported, the store initialised
 * and the market items refreshed. Every purchase is answered unpaid: the market cancels it.
 * Only a test may make the market answer otherwise, by replacing MarketAnswer (internal, seen by
 * the Tests assembly only). The store lives as long as the process; Reset (tests) starts it anew
 * when the engine is started anew.
 */
using System;

namespace Soomla.Store {
	public static class SoomlaStore {
		public static bool Initialized { get; private set; }

		/// <summary>How the market answers BuyMarketItem(item, payload): the buyer cancels.</summary>
		internal static Action<PurchasableVirtualItem, string> MarketAnswer = (item, payload) => StoreEvents.RaiseMarketPurchaseCancelled(item);

		internal static void Reset() {
			Initialized = false;
			MarketAnswer = (item, payload) => StoreEvents.RaiseMarketPurchaseCancelled(item);
			StoreInfo.PurchasableItems = new System.Collections.Generic.Dictionary<string, PurchasableVirtualItem>();
			StoreEvents.Reset();
		}

		/// <returns>False when the store was already initialised.</returns>
		public static bool Initialize(IStoreAssets storeAssets) {
			if (Initialized) {
				return false;
			}
			StoreInfo.SetStoreAssets(storeAssets);
			Initialized = true;
			StoreEvents.RaiseSoomlaStoreInitialized();
			StoreEvents.RaiseBillingSupported();
			StoreEvents.RaiseMarketItemsRefreshFinished(StoreInfo.MarketItems());
			return true;
		}

		/// <summary>An id the store assets do not list is cancelled too, with no item.</summary>
		public static void BuyMarketItem(string productId, string payload) {
			PurchasableVirtualItem item;
			StoreInfo.PurchasableItems.TryGetValue(productId, out item);
			MarketAnswer(item, payload);
		}

		/// <summary>No purchase was ever paid here, so there is nothing to restore.</summary>
		public static void RestoreTransactions() {
		}
	}
}
