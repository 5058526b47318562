/*
 * Runs in-app purchases through the Soomla store and confirms each completed one with the game
 * backend. Init loads product and package definitions from CMSinfoService into dictionaries keyed
 * by product id, hooks the store events and initializes the store. BuyItem and BuyPackage start a
 * market purchase carrying a JSON payload, which OnMarketPurchase reads back. SendBackend then
 * writes the receipt to a local pending-transaction file before calling the backend; the backend
 * callbacks delete that file on success or on selected failure codes, so an unconfirmed purchase
 * is resent on a later Init. One OnPurchaseFinished callback, registered through
 * SetCallbackAction, reports the outcome and is then cleared.
 */
using Soomla.Store;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class IAPService : Singleton<IAPService> {

	/// <summary>
	/// Category strings go into the purchase payload and the pending file, and they select which
	/// backend request SendBackend and Init send.
	/// </summary>
	public const string IAPCategoryHardCurrency		= "HardCurrency";
	public const string IAPCategoryPromotionPackage	= "PromotionPackage";

	public delegate void PurchaseFinishedEvent(bool success);
	public delegate void IAPPurchaseHandler(string productID, int amount, string currencyType);

	/// <summary>
	/// Serialized to JSON with LitJson and passed to the store as the purchase payload;
	/// OnMarketPurchase parses the same JSON back, so the field names must match on both sides.
	/// </summary>
	public struct ItemPayloadVO
    {
		public string productId;
		public string category;
		public string offerId;
		public string analyticDescription;

		public ItemPayloadVO(string analiticDescription, string category, string productId, string offerId)
        {
			this.analyticDescription = analiticDescription;
			this.category = category;
			this.productId = productId;
			this.offerId = offerId;
        }

		public override string ToString()
		{
			return JsonMapper.ToJson(this);
		}
	}

	/// <summary>
	/// Caller-supplied result callback; PurchaseFinishCallback invokes it once and then clears it,
	/// so each purchase flow must register it again through SetCallbackAction.
	/// </summary>
	public PurchaseFinishedEvent OnPurchaseFinished;

	/// <summary>
	/// Keyed by product_id from the CMS data, so a later entry with the same id replaces an earlier
	/// one. Market refreshes update these cached objects in place.
	/// </summary>
	private Dictionary<string, IAPVO> iapProduct		= new Dictionary<string, IAPVO>();
	private Dictionary<string, PromotionPackVO> packageProduct = new Dictionary<string, PromotionPackVO>();

	private List<IAPSpecialOfferVO> iapSpecialOffers	= new List<IAPSpecialOfferVO>();


    private bool isBillingSupported = true;
	private PurchaseInformation purchaseInfo;

	/// <summary>
	/// Name of the local file holding an unconfirmed purchase; if it exists when Init runs, the
	/// purchase is resent to the backend.
	/// </summary>
	private string pendingTransactionKey = "pending_transaction";
	private string currentProductID = string.Empty;
	/// <summary>
	/// Backend response codes after which a failed purchase is dropped instead of being kept for a
	/// retry on the next Init.
	/// </summary>
	private HashSet<int> deleteRequestResponse = new HashSet<int> { 430, 431, 432 };

	private string currentErrorMessage = string.Empty;

	public bool isReady = false;

	/// <summary>
	/// Raised from OnMarketPurchase when the item's PurchaseType is PurchaseWithMarket, with the
	/// market price multiplied by 100 and truncated to int.
	/// </summary>
	public event IAPPurchaseHandler IAPPurchaseEvent;

	public delegate void ChartboostAppleIAPTrackHandler(string IOSReceipt, string marketTitle, string marketDescription, string price, string marketCurrencyCode, string productID);
	public event ChartboostAppleIAPTrackHandler AppleIAPTracking;

	public delegate void ChartboostGoogleIAPTrackHandler(string marketTitle, string marketDescription, string price, string marketCurrencyCode, string productID, string androidOriginalJson, string androidSignature);
	public event ChartboostGoogleIAPTrackHandler GoogleIAPTracking;

    public bool IsBillingSupported {
        get {
            return isBillingSupported;
        }
    }

    bool isPricesAvailable = false;
    public bool IsPricesUpdated {
        get {
            return isPricesAvailable;
        }
    }

	public string CurrentErrorMessage {
		get {
			return currentErrorMessage;
		}
	}

	/// <summary>
	/// Set to true by either backend success callback; nothing in this class sets it back to false.
	/// </summary>
	bool isPurchasingSession = false;
	public bool IsPurchasingSession {
		get{ 
			return isPurchasingSession;
		}
	}

    bool isInitialized = false;
    bool isInitializing = false;
    bool isStarted = false;

    /// <summary>
    /// Makes setup wait for the first Unity Start: an Init called earlier only records the request
    /// in isInitializing, and Start repeats that call.
    /// </summary>
    private void Start()
    {
        isStarted = true;
        if (isInitializing)
        {
            Init();
        }
    }

    /// <summary>
    /// Setup runs at most once, guarded by isInitialized, but the pending-transaction replay below
    /// runs on every call, including calls made after setup.
    /// </summary>
    public void Init() {

        // prevent re-init
        if (!isInitialized)
        {
            isInitializing = true;
            // Before Start has run, this returns with isInitializing set, so Start calls Init
            // again.
            if (!isStarted)
            {
                return;
            }

            List<IAPVO> iapList = CMSinfoService.Instance.cmsInfo.iap_product;
            List<PromotionPackVO> packageList = CMSinfoService.Instance.cmsInfo.packages;
            // Keeps the previous offer list when the CMS field is null.
            iapSpecialOffers = CMSinfoService.Instance.cmsInfo.iap_special_offers ?? iapSpecialOffers;
            // Packages are also collected as IAPVO so that the store catalog receives them
            // alongside the plain products.
            List<IAPVO> packageCatalog = new List<IAPVO>();

            foreach (IAPVO product in iapList)
            {
                // Entries with a null or empty id are left out of the lookup dictionaries, though
                // the whole iapList is still passed to the store catalog.
                if (string.IsNullOrEmpty(product.product_id) == false)
                    iapProduct[product.product_id] = product;
            }

            foreach (PromotionPackVO package in packageList)
            {
                if (string.IsNullOrEmpty(package.product_id) == false)
                {
                    packageProduct[package.product_id] = package;
                    packageCatalog.Add(package);
                }
            }

            // These handlers are attached only inside the one-time setup, so each one is
            // subscribed once.
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
            StoreEvents.OnUnexpectedStoreError += OnMarketError;

            StoreEvents.OnBillingNotSupported += OnBillingNotSupported;
            StoreEvents.OnBillingSupported += OnBillingSupported;

            StoreEvents.OnMarketItemsRefreshFailed += OnMarketItemsRefreshFailed;
            StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshFinished;

            IAPProduct productStore = new IAPProduct(iapList, packageCatalog);

            SoomlaStore.Initialize(productStore);
            isInitialized = true;

            // If the store already has purchasable items, their prices are copied into the cached
            // products now, without waiting for a market refresh.
            if (StoreInfo.PurchasableItems.Count > 0)
            {
                isPricesAvailable = true;
                foreach (var purchasableVirtualItems in StoreInfo.PurchasableItems)
                {
                    var purchaseWithMarket = ((PurchaseWithMarket)purchasableVirtualItems.Value.PurchaseType);
                    var item = purchaseWithMarket.MarketItem;
                    UpdateIAPMarketInfo(item);
                    UpdatePromotionPackMarketInfo(item);
                    string log = "[IAP_SERVICE][ITEM_UPDATED]" + item.ProductId + " " + item.MarketTitle + " " + item.MarketPriceAndCurrency;
                    ConsoleLog.Log(log);
                }
            }
            ConsoleLog.Log("IAPVOs loaded! " + iapProduct.Count + " total");
            ConsoleLog.Log("PromotionPackVOs loaded! " + packageProduct.Count + " total");
        }

		// Replays a purchase that SendBackend saved but the backend never confirmed. The stored
		// category decides which backend request is rebuilt from the saved receipt and signature.
		if (Singleton<LocalDataService>.Instance.IsFileExist(pendingTransactionKey)) {
			try {
				ConsoleLog.Log("Found a pending transaction, trying to save on backend.");
				var category = Singleton<LocalDataService>.Instance.GetStringFromFile("category", pendingTransactionKey);
				var receipt = Singleton<LocalDataService>.Instance.GetStringFromFile("receipt", pendingTransactionKey);
				var signature = Singleton<LocalDataService>.Instance.GetStringFromFile("signature", pendingTransactionKey);
				var offerId = Singleton<LocalDataService>.Instance.GetStringFromFile("offer_id", pendingTransactionKey);

				if (category.Equals(IAPCategoryHardCurrency)) {
					BuyHardCurrency(receipt, signature, offerId);
				}
				if (category.Equals(IAPCategoryPromotionPackage)) {
					var productId = Singleton<LocalDataService>.Instance.GetStringFromFile("package_id", pendingTransactionKey);
					BuyPackage(receipt, signature, productId);
				}
			}
			catch (Exception e) {
				// A failure while reading or resending is only logged, and the file stays in
				// place, so it is tried again on the next Init.
				ConsoleLog.LogWarning(e.StackTrace);
			}

		}
        else
        {
            // When nothing is pending, any callback left over from earlier is dropped.
            UnsetCallbackAction();
        }
	}

	/// <summary>
	/// Builds the analytics text as productID, price divided by 1000000 and description, joined by
	/// "|". It is sent with the hard-currency category and the offer id as the store payload. The
	/// store answers through OnMarketPurchase or the cancel and error handlers.
	/// </summary>
	public void BuyItem(string productID, string offerId = "") {
		ConsoleLog.Log("Buy item: " + productID + " offerId " + offerId);
		IAPVO item = this.GetIAPVO(productID);
		string analyticsDescription = productID + "|" + item.Price / 1000000 + "|" + item.description;

        ItemPayloadVO payload = new ItemPayloadVO(analyticsDescription, IAPCategoryHardCurrency, productID, offerId);
        string payloadString = payload.ToString();

        SoomlaStore.BuyMarketItem(productID, payloadString);
	}

	/// <summary>
	/// Like BuyItem, but for promotion packages and with no offer id. This one-argument overload
	/// starts the store purchase, while the three-argument BuyPackage below sends the receipt to
	/// the backend.
	/// </summary>
	public void BuyPackage(string productID) {
		ConsoleLog.Log("Buy package: " + productID);
		PromotionPackVO item = this.GetPromotionPackVO(productID);
		string analyticsDescription = productID + "|" + item.Price / 1000000 + "|" + item.Description;

        ItemPayloadVO payload = new ItemPayloadVO(analyticsDescription, IAPCategoryPromotionPackage, productID, string.Empty);
        string payloadString = payload.ToString();

        SoomlaStore.BuyMarketItem(productID, payloadString);
	}

	void OnBillingNotSupported() {
        isBillingSupported = false;
	}

	void OnBillingSupported() {
        isBillingSupported = true;
	}

	/// <summary>
	/// Copies the refreshed market title and price onto every cached product and package with a
	/// matching id, then marks prices as available.
	/// </summary>
	private void OnMarketItemsRefreshFinished(List<MarketItem> items) {
		ConsoleLog.Log("[IAP_SERVICE] Market item refreshed");
		foreach (MarketItem item in items)
		{
            UpdateIAPMarketInfo(item);
            UpdatePromotionPackMarketInfo(item);
            string log = "[IAP_SERVICE][ITEM_UPDATED]" + item.ProductId + " " + item.MarketTitle + " " + item.MarketPriceAndCurrency;
            ConsoleLog.Log(log);
		}

        isPricesAvailable = true;
    }

	/// <summary>
	/// Prices stay marked unavailable until a later refresh succeeds.
	/// </summary>
	void OnMarketItemsRefreshFailed(string errorMessage) {
        isPricesAvailable = false;
    }

	/// <summary>
	/// Reads the Android receipt fields from extra and reports the purchase to any listeners. It
	/// then rebuilds the payload sent by BuyItem or BuyPackage and hands it to SendBackend; an
	/// exception there ends the flow with a false result.
	/// </summary>
	public void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {

		ConsoleLog.Log("IAPService Purchased " + pvi.ToString());

		iOSInfoStruct iStruct = new iOSInfoStruct();
		AndroidInfoStruct aStruct = new AndroidInfoStruct();

		string device = "Editor";

		// Only the Android data is filled from the store; the iOS fields get placeholder text.
		iStruct.receipt = "receipt [null]";
		iStruct.token = "token [null]";
		aStruct.purchaseToken = extra["token"];
		aStruct.orderId = extra["orderId"];
		aStruct.originalJson = extra["originalJson"];
		aStruct.signature = extra["signature"];
		ConsoleLog.Log("signature");

		device = "Android";

		var pw = pvi.PurchaseType as PurchaseWithMarket;
		MarketItem item = null;

		if (pw != null) {
			item = pw.MarketItem;
			if (IAPPurchaseEvent != null)
				IAPPurchaseEvent(pvi.ItemId, (int)(item.Price * 100), item.MarketCurrencyCode);
		}

		currentProductID = pvi.ItemId;
        ItemPayloadVO _payload = JsonMapper.ToObject<ItemPayloadVO>(payload);

		purchaseInfo = new PurchaseInformation(iStruct, aStruct, device, _payload.analyticDescription);
		if (item != null && GoogleIAPTracking != null) {
			GoogleIAPTracking(item.MarketTitle, item.MarketDescription, item.Price.ToString(),
				item.MarketCurrencyCode, item.ProductId, purchaseInfo.AndroidInstance.Android_OriginalJson,
				purchaseInfo.AndroidInstance.Android_Signature);
		}

		try {
			SendBackend(_payload);
		}
		catch (Exception e) {
			ConsoleLog.LogError("An error ocurred while trying to buy currency from backend! Error :" + e.Message + " " + e.StackTrace);
			currentErrorMessage = "Error : " + e.Message;
			PurchaseFinishCallback(false);
		}
	}

	/// <summary>
	/// A cancel deletes any pending file, reports failure and asks the store to restore
	/// transactions.
	/// </summary>
	public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
		currentErrorMessage = string.Empty;
		Singleton<LocalDataService>.Instance.DeleteFile(pendingTransactionKey);
		PurchaseFinishCallback(false);
		SoomlaStore.RestoreTransactions();
	}

	void OnMarketError(int errorCode) {
		// Turns the integer code into its MarketErrors name for the message.
		string error = ((MarketErrors)errorCode).ToString();
		currentErrorMessage = "Error happened while trying to buy product. Error : " + error + ".";
		ConsoleLog.Log(currentErrorMessage);
		Singleton<LocalDataService>.Instance.DeleteFile (pendingTransactionKey);
		PurchaseFinishCallback(false);
		SoomlaStore.RestoreTransactions();
	}

	/// <summary>
	/// Writes the pending file before the backend request is sent, so a purchase whose request
	/// never gets an answer is replayed by Init. The receipt sent is the store's original JSON, and
	/// the signature is the store signature.
	/// </summary>
	void SendBackend(ItemPayloadVO payload) {

		string dataHashed = string.Empty;
		string hashData = string.Empty;

		StringBuilder w2 = new StringBuilder();
		JsonWriter w = new JsonWriter(w2);
		w.WriteObjectStart();


		w.WritePropertyName("orderId");
		w.Write(purchaseInfo.AndroidInstance.Android_OrderId);
		w.WritePropertyName("receipt");
		w.Write(purchaseInfo.AndroidInstance.Android_PurchaseToken);
		w.WriteObjectEnd();

		dataHashed = w2.ToString();
		dataHashed = purchaseInfo.AndroidInstance.Android_OriginalJson;
		hashData = purchaseInfo.AndroidInstance.Android_Signature;

		ConsoleLog.Log("=== Saving pending transaction ===");
		ConsoleLog.Log("receipt: " + dataHashed);
		ConsoleLog.Log("signature: " + hashData);

		Singleton<LocalDataService>.Instance.SetValueToFile("category", payload.category, pendingTransactionKey, LocalFileMode.Update);
		Singleton<LocalDataService>.Instance.SetValueToFile("receipt", dataHashed, pendingTransactionKey, LocalFileMode.Update);
		Singleton<LocalDataService>.Instance.SetValueToFile("signature", hashData, pendingTransactionKey, LocalFileMode.Update);
		if (!string.IsNullOrEmpty(payload.offerId)) {
			Singleton<LocalDataService>.Instance.SetValueToFile("offer_id", payload.offerId, pendingTransactionKey, LocalFileMode.Update);
		}
		// For packages, the id that is stored and sent is the package's own id field, looked up by
		// product id, not the product id itself.
		if (payload.category.Equals(IAPCategoryPromotionPackage)) {
			Singleton<LocalDataService>.Instance.SetValueToFile("package_id", packageProduct[payload.productId].id, pendingTransactionKey, LocalFileMode.Update);
		}

		if (payload.category.Equals(IAPCategoryHardCurrency)) {
			BuyHardCurrency(dataHashed, hashData, payload.offerId);
		}
		if (payload.category.Equals(IAPCategoryPromotionPackage)) {
			BuyPackage(dataHashed, hashData, packageProduct[payload.productId].id) ;
		}

	}
		

	/// <summary>
	/// Sends the receipt, the signature, the store name "google" and the offer id to the backend;
	/// the reply arrives in OnAPIBuyHardCurrencyCallBack.
	/// </summary>
	private void BuyHardCurrency(string receipt, string signature, string offerId) {

		string dummyReceipt = "EDITOR";
		dummyReceipt = "google";

		var request = new APIBuyHardCurrency(receipt, signature, dummyReceipt, offerId, OnAPIBuyHardCurrencyCallBack);
		Singleton<NetworkManager>.Instance.Send(request, false);
		ConsoleLog.LogFormat("Buying HardCurrency...\nReceipt : {0}\nSignature : {1}\nuuid : {2}",
			receipt, signature, ApiHandleService<PlayerService>.Instance.player.user.uuid);
	}

	/// <summary>
	/// On success the player is updated from the response, the pending file is deleted and the
	/// callback fires with true. If the response carries a non-empty offer_id, that offer's
	/// progress is then finished.
	/// </summary>
	void OnAPIBuyHardCurrencyCallBack(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) {
		switch (backendResult) {
		case APIRequestClass.BackendResult.Success:
			var json = JsonMapper.ToObject(backendResultData);
            isPurchasingSession = true;
            ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(backendResultData));
								
			ConsoleLog.Log("Deleting pending transaction");
			Singleton<LocalDataService>.Instance.DeleteFile(pendingTransactionKey);
			PurchaseFinishCallback(true);
								

			// Updated to offer_id to identify more granularly the offer of the purchase. The deletion of the offer progress must be done when receiving the correct answer of the purchase
			if(json.Keys.Contains("offer_id")){
				string offer_id = json["offer_id"].ToString();
				if(!string.IsNullOrEmpty(offer_id)){
					Singleton<BaseOfferService>.Instance.FinishOfferProgress(offer_id);
				}
			}			
			break;

		case APIRequestClass.BackendResult.Fail:
			ConsoleLog.LogErrorFormat("APIBuyHardCurrency Error : {0}", backendResultData);

			// For the listed codes the pending file is deleted so it is not retried; after any
			// other failure it stays and is resent on the next Init.
			if (deleteRequestResponse.Contains(request.ResponseCode)) {
				currentErrorMessage = "Error while buying hard currency:" + request.ErrorMessage + ". Deleting pending transaction";
				Singleton<LocalDataService>.Instance.DeleteFile(pendingTransactionKey);
				ConsoleLog.LogError(currentErrorMessage);
			} else {
				currentErrorMessage = "Error while buying hard currency:" + request.ErrorMessage + ". Please reload the game";
				ConsoleLog.LogError(currentErrorMessage);
			}
			PurchaseFinishCallback(false);

			break;
		}

		currentProductID = string.Empty;
	}

	/// <summary>
	/// Same as BuyHardCurrency, but sends the package id and routes the reply to
	/// OnAPIBuyPackageCallBack.
	/// </summary>
	private void BuyPackage(string receipt, string signature, string packageId) {

		string dummyReceipt = "EDITOR";
		dummyReceipt = "google";

		var request = new APIBuyPackage(receipt, signature, dummyReceipt, packageId, OnAPIBuyPackageCallBack);
		Singleton<NetworkManager>.Instance.Send(request, false);
		ConsoleLog.LogFormat("Buying package...\nReceipt : {0}\nSignature : {1}\nuuid : {2}",
			receipt, signature, ApiHandleService<PlayerService>.Instance.player.user.uuid);
	}

	/// <summary>
	/// Works like the hard-currency callback but has no offer step.
	/// </summary>
	void OnAPIBuyPackageCallBack(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) {
		switch (backendResult) {
		case APIRequestClass.BackendResult.Success:
			var json = JsonMapper.ToObject(backendResultData);
			isPurchasingSession = true;
			ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(backendResultData));
								
			ConsoleLog.Log("Deleting pending transaction");
			Singleton<LocalDataService>.Instance.DeleteFile(pendingTransactionKey);
			PurchaseFinishCallback(true);

		
			break;

		case APIRequestClass.BackendResult.Fail:
			ConsoleLog.LogErrorFormat("APIBuyPackage Error : {0}", backendResultData);

			if (deleteRequestResponse.Contains(request.ResponseCode)) {
				currentErrorMessage = "Error while buying package:" + request.ErrorMessage + ". Deleting pending transaction";
				Singleton<LocalDataService>.Instance.DeleteFile(pendingTransactionKey);
				ConsoleLog.LogError(currentErrorMessage);
			} else {
				currentErrorMessage = "Error while buying package:" + request.ErrorMessage + ". Please reload the game";
				ConsoleLog.LogError(currentErrorMessage);
			}
			PurchaseFinishCallback(false);

			break;
		}
		currentProductID = string.Empty;
	}

	#region IOS

	private string ReadIOSReceipt(String originalReceiptUrl) {
		String receiptBase64 = String.Empty;
		String receiptLocation = String.Empty;
		if (originalReceiptUrl.StartsWith("file://")) {
			receiptLocation = originalReceiptUrl.Substring(7);
		} else {
			receiptLocation = originalReceiptUrl;
		}
		receiptBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(receiptLocation));
		return receiptBase64;
	}

	#endregion


	public void UnsetCallbackAction() {
		OnPurchaseFinished = null;
	}

	/// <summary>
	/// Also clears the last error message, so CurrentErrorMessage refers only to the new purchase.
	/// </summary>
	public void SetCallbackAction(PurchaseFinishedEvent onCallbacked) {
		currentErrorMessage = string.Empty;
		OnPurchaseFinished = onCallbacked;
	}

	/// <summary>
	/// Normal skips packs flagged special_offer 1 and Special skips those flagged 0.
	/// SetSpecialOffer changes the cached objects, so the offer values stay on them after this
	/// call.
	/// </summary>
	public List<IAPVO> GetIAPCurrencyPackList(IAPOfferType offerType, string offerId = null) {

		List<IAPVO> iapPackList = new List<IAPVO>();

		foreach (IAPVO iapItem in iapProduct.Values) {
			if (offerType == IAPOfferType.Normal && iapItem.special_offer == 1) continue;
			if (offerType == IAPOfferType.Special && iapItem.special_offer == 0) continue;

			SetSpecialOffer(iapItem, offerId);
			iapPackList.Add(iapItem);
		}
		return iapPackList;
	}

	/// <summary>
	/// Returns the packages typed as their IAPVO base, in dictionary order.
	/// </summary>
	public List<IAPVO> GetIAPGoodsList() {
		List <IAPVO> goodsList = new List <IAPVO>();
		foreach (IAPVO item in packageProduct.Values)
			goodsList.Add(item);
		return goodsList;
	}

	/// <summary>
	/// With no offerId, clears the offer data. With an offerId, values are applied only when
	/// iapSpecialOffers has an entry matching both the offer and the product; otherwise the
	/// existing values stay.
	/// </summary>
	void SetSpecialOffer(IAPVO iapItem, string offerId) {
		if (string.IsNullOrEmpty(offerId)) {
			iapItem.offerId = null;
			iapItem.gemsPromoValue = 0;
		}
		else {
			IAPSpecialOfferVO specialOffer = iapSpecialOffers.Find(o => o.offer_id == offerId && o.product_id == iapItem.product_id);
			if (specialOffer == null) {
				return;
			}
			iapItem.offerId = offerId;
			iapItem.gemsPromoValue = specialOffer.gems_value;
		}
	}

	/// <summary>
	/// Logs and returns null for an unknown id.
	/// </summary>
	public IAPVO GetIAPVO(string productID) {
		if (this.iapProduct.ContainsKey(productID)) {
			return this.iapProduct[productID];
		}

		ConsoleLog.LogErrorFormat("GetIAPVO : {0} is not found.", productID);
		return null;
	}

    /// <summary>
    /// Sorts the packs by gems_value in ascending order and returns the first one with more gems
    /// than price. With packs of 100, 500 and 1200 gems, a price of 500 returns 1200 and a price of
    /// 1200 returns null. Because no offerId is passed, offer data is cleared on every listed pack.
    /// </summary>
    public IAPVO GetClosestIAPCurrencyPack(int price, IAPOfferType offerType)
    {
        List<IAPVO> list = GetIAPCurrencyPackList(offerType);
        list.Sort((s1,s2) => s1.gems_value.CompareTo(s2.gems_value));

        for (int i = 0; i < list.Count; i++) {
            if (list[i].gems_value > price) {
                return list[i];
            }
        }
        return null;
    }

	public PromotionPackVO GetPromotionPackVO(string productID) {
		if (this.packageProduct.ContainsKey(productID)) {
			return this.packageProduct[productID];
		}

		ConsoleLog.LogErrorFormat("GetPromotionPackVO : {0} is not found.", productID);
		return null;
	}

    /// <summary>
    /// Wraps the market item in a temporary IAPVO and copies it onto the cached product only if the
    /// id is known; unknown ids are ignored.
    /// </summary>
    public void UpdateIAPMarketInfo(MarketItem item) {
        UpdateIAPMarketInfo(new IAPVO(item));
    }

	public void UpdateIAPMarketInfo(IAPVO iap) {
		if (iapProduct.ContainsKey(iap.product_id)) {
			iapProduct[iap.product_id].SetIAPMarket(iap);
		}
	}

	/// <summary>
	/// Same as the product version, applied to cached packages.
	/// </summary>
	public void UpdatePromotionPackMarketInfo(MarketItem item) {
		UpdatePromotionPackMarketInfo(new PromotionPackVO(item));
	}

	public void UpdatePromotionPackMarketInfo(PromotionPackVO iap) {
		if (packageProduct.ContainsKey(iap.product_id)) {
			packageProduct[iap.product_id].SetIAPMarket(iap);
		}
	}

	/// <summary>
	/// Fires the registered callback once and clears it; when none is registered, nothing happens.
	/// </summary>
	void PurchaseFinishCallback(bool success) {
		if (OnPurchaseFinished != null) {
			OnPurchaseFinished(success);
			UnsetCallbackAction();
		}
	}
}

/// <summary>
/// Holds the receipt data of one market purchase. The nested classes copy the struct fields when
/// constructed and expose them read-only.
/// </summary>
public class PurchaseInformation
{
	public class AndroidInfo
	{
		AndroidInfoStruct AStruct = new AndroidInfoStruct();

		public AndroidInfo(AndroidInfoStruct input)
		{
			this.AStruct.purchaseToken = input.purchaseToken;
			this.AStruct.orderId = input.orderId;
			this.AStruct.originalJson = input.originalJson;
			this.AStruct.signature = input.signature;
		}
		public string Android_PurchaseToken{ get{ return AStruct.purchaseToken; } }
		public string Android_OrderId{ get{ return AStruct.orderId; } }
		public string Android_OriginalJson{ get{ return AStruct.originalJson; } }
		public string Android_Signature{ get{ return AStruct.signature; } }
	}

	public class iOSInfo
	{
		iOSInfoStruct IStruct = new iOSInfoStruct();

		public iOSInfo(iOSInfoStruct input)
		{
			this.IStruct.receipt = input.receipt;
			this.IStruct.token = input.token;
		}

		public string iOS_Receipt{ get{ return IStruct.receipt; } }
		public string iOS_Token{ get{ return IStruct.token; } }
	}

	AndroidInfo androidInstance;
	iOSInfo iOSInstance;

	string device;
	string payload;

	public PurchaseInformation(iOSInfoStruct inputI, AndroidInfoStruct inputA, string device, string payload)
	{
		this.device = device;
		this.payload = payload;
		this.androidInstance = new AndroidInfo(inputA);
		this.iOSInstance = new iOSInfo(inputI);
	}

	public string GetDevice{ get{ return device; } }
	public string GetPayload{ get{ return payload; } }
	public AndroidInfo AndroidInstance{ get{ return androidInstance; } }
	public iOSInfo IOSInstance { get { return iOSInstance; } }

}
