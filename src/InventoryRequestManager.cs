/*
 * Sends sell requests and inventory-expansion requests, allowing only one pending request of each
 * kind. A field holds each request while it is in flight. That field blocks a second send, lets
 * the completion handler ignore callbacks for other requests, and is cleared when its callback
 * arrives. Selling needs StartNewSelling, then AddSellingItem calls, then SellItems. Each handler
 * passes the result through HandlePlayerROResult, which applies a successful player update. The
 * handler then raises the matching completion event with a success flag and error text.
 */
using System;
using System.Collections.Generic;

public class InventoryRequestManager
{

	public delegate void RequestCompletedHandler(bool success, string errorMessage);
	public event RequestCompletedHandler OnSellItemsCompleted;
	public event RequestCompletedHandler OnCharacterExpansionCompleted;
	public event RequestCompletedHandler OnEquipmentExpansionCompleted;

	APIExpandCharacterSlot expandCharacterRequest;
	APIExpandEquipmentSlot expandEquipmentRequest;
	APISellItem sellRequest;
	List<APISellItem.APISellItemsEntry> sellingItems;

	public void StartNewSelling()
	{
		// Keeps the batch already being sent. The list is replaced only when no sale is pending.
		if (sellRequest != null)
		{
			//someone is already in the middle of selling
			return;
		}
		sellingItems = new List<APISellItem.APISellItemsEntry>();
	}

	public void AddSellingItem(string iuid, int amount)
	{
		// Items are ignored while a sale is in flight. This needs a prior StartNewSelling, since
		// sellingItems is null before that call and after each completed sale.
		if (string.IsNullOrEmpty(iuid) || sellRequest != null)
		{
			return;
		}
		APISellItem.APISellItemsEntry sellEntry = new APISellItem.APISellItemsEntry(iuid, amount);
		sellingItems.Add(sellEntry);
	}

	public bool SellItems()
	{
		if (this.sellRequest != null)
		{
			ConsoleLog.LogError("InventoryRequestManager: Has pending APISellItems");
			return false;
		}

		APISellItem sellRequest = new APISellItem(sellingItems, HandleSellItemsCompleted);
		NetworkManager.Instance.Send(sellRequest);
		// Stored only after Send. It marks the sale as pending for the guards above and for the
		// callback match.
		this.sellRequest = sellRequest;
		return true;
	}

	void HandleSellItemsCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		// A callback for any request other than the pending one is dropped without touching state.
		if (request != sellRequest)
		{
			return;
		}

		string errorMessage = string.Empty;
		bool success = HandlePlayerROResult(backendResult, backendResultData, request, out errorMessage);
		// Clearing both fields reopens selling. A new batch needs another StartNewSelling.
		sellRequest = null;
		sellingItems = null;
		if (OnSellItemsCompleted != null)
		{
			OnSellItemsCompleted(success, errorMessage);
		}
	}

	public bool ExpandCharacterInventory()
	{
		if (this.expandCharacterRequest != null)
		{
			ConsoleLog.LogError("InventoryRequestManager: Has pending APIExpandCharacterSlot");
			return false;
		}

		APIExpandCharacterSlot expandCharacterRequest = new APIExpandCharacterSlot(HandleExpandCharacterInventoryCompleted);
		NetworkManager.Instance.Send(expandCharacterRequest);
		this.expandCharacterRequest = expandCharacterRequest;
		return true;
	}

	public bool ExpandEquipmentInventory()
	{
		if (this.expandEquipmentRequest != null)
		{
			ConsoleLog.LogError("InventoryRequestManager: Has pending APIExpandEquipmentSlot");
			return false;
		}

		APIExpandEquipmentSlot expandEquipmentRequest = new APIExpandEquipmentSlot(HandleExpandEquipmentInventoryCompleted);
		NetworkManager.Instance.Send(expandEquipmentRequest);
		this.expandEquipmentRequest = expandEquipmentRequest;
		return true;
	}

	void HandleExpandCharacterInventoryCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		if (request != expandCharacterRequest)
		{
			return;
		}
		string errorMessage = string.Empty;
		bool success = HandlePlayerROResult(backendResult, backendResultData, request, out errorMessage);
		expandCharacterRequest = null;
		if (OnCharacterExpansionCompleted != null)
		{
			OnCharacterExpansionCompleted(success, errorMessage);
		}
	}


	void HandleExpandEquipmentInventoryCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		if (request != expandEquipmentRequest)
		{
			return;
		}
		string errorMessage = string.Empty;
		bool success = HandlePlayerROResult(backendResult, backendResultData, request, out errorMessage);
		expandEquipmentRequest = null;
		if (OnEquipmentExpansionCompleted != null)
		{
			OnEquipmentExpansionCompleted(success, errorMessage);
		}
	}

	bool HandlePlayerROResult(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request, out string errorMessage)
	{
		bool result = false;
		// Starts with the request's own error text. An exception below replaces it with the
		// exception's message.
		errorMessage = request.ErrorMessage;

		try
		{
			// Any result value other than Success or Fail leaves result false and logs nothing.
			switch (backendResult)
			{
				case APIRequestClass.BackendResult.Success:
					{
						ConsoleLog.Log(request.GetType()+":Success");
						// A parse or update failure lands in the catch, so result stays false.
						PlayerRO playerRO = PlayerRO.Parse(backendResultData);
						ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerRO);
						result = true;
						break;
					}

				case APIRequestClass.BackendResult.Fail:
					{
						ConsoleLog.LogError(request.GetType()+":Fail");
						result = false;
						break;
					}
			}
		}
		catch (Exception ex)
		{
			ConsoleLog.LogError(request.GetType()+":"+ex.ToString());
			errorMessage = ex.Message;
		}
		return result;
	}
}
