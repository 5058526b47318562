/*
 * Stand-in for the Soomla store (Soomla.Store): the store's events. Only the stand-in raises
 * them; RaiseMarketPurchase is there for tests (see SoomlaStore.MarketAnswer).
 */
using System;
using System.Collections.Generic;

namespace Soomla.Store {
	public static class StoreEvents {
		public static event Action OnSoomlaStoreInitialized;
		public static event Action OnBillingSupported;
		/// <summary>
		/// Nothing here raises OnBillingNotSupported, OnMarketItemsRefreshFailed or
		/// OnUnexpectedStoreError, while the Soomla store raises them when billing is unavailable,
		/// a market refresh fails or the store meets an unexpected error.
		/// </summary>
		public static event Action OnBillingNotSupported;
		public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static event Action<string> OnMarketItemsRefreshFailed;
		/// <summary>The item, the payload given to BuyMarketItem, and the market's receipt: token, orderId, originalJson, signature.</summary>
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<int> OnUnexpectedStoreError;

		internal static void Reset() {
			OnSoomlaStoreInitialized = null;
			OnBillingSupported = null;
			OnBillingNotSupported = null;
			OnMarketItemsRefreshFinished = null;
			OnMarketItemsRefreshFailed = null;
			OnMarketPurchase = null;
			OnMarketPurchaseCancelled = null;
			OnUnexpectedStoreError = null;
		}

		internal static void RaiseSoomlaStoreInitialized() {
			if (OnSoomlaStoreInitialized != null) OnSoomlaStoreInitialized();
		}

		internal static void RaiseBillingSupported() {
			if (OnBillingSupported != null) OnBillingSupported();
		}

		internal static void RaiseMarketItemsRefreshFinished(List<MarketItem> items) {
			if (OnMarketItemsRefreshFinished != null) OnMarketItemsRefreshFinished(items);
		}

		internal static void RaiseMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) {
			if (OnMarketPurchase != null) OnMarketPurchase(item, payload, extra);
		}

		internal static void RaiseMarketPurchaseCancelled(PurchasableVirtualItem item) {
			if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(item);
		}
	}
}
