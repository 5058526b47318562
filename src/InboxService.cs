/*
 * Keeps the player's inbox list, refreshes it from the backend, counts unread messages against a
 * locally stored read time and forwards claim results from its InboxClaimRequestsManager. A
 * refresh is skipped while another refresh, any claim request or any BlockRefreshing call is
 * outstanding, and ClaimAll is skipped during a refresh, so the list is not replaced while its
 * entries are being claimed. Changes to RefreshRequest and ClaimAllInProgress fire
 * OnLoadingStatusChanged, which listeners pair with Loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InboxService : ApiHandleService<InboxService> {
    /// <summary>
    /// Refreshing is blocked while this is above zero, so each BlockRefreshing needs a matching
    /// AllowRefreshing.
    /// </summary>
    private int refreshBlockingCount = 0;

    public delegate void OnRefreshedHandler(InboxService sender, bool success);
    public event OnRefreshedHandler OnRefreshed;

    public readonly InboxClaimRequestsManager RequestManager;
    public event InboxClaimRequestsManager.OnClaimedHandler OnClaimed;
    public event Action OnNumberOfUnreadMessagesChanged;
    public event Action OnLoadingStatusChanged;

    private APIGetInbox refreshRequest;
    private bool claimAllInProgress = false;
    private bool loaded = false;
    /// <summary>
    /// Client-setting key holding the last-read time as a timestamp.
    /// </summary>
    private string inboxLastReadLocalKey = "InboxMessageReadTime";

    private List<InboxEntryRO> inboxDataList = new List<InboxEntryRO>();
    public List<InboxEntryRO> InboxDataList {
        get {
            if(inboxDataList == null) {
                inboxDataList = new List<InboxEntryRO>();
            }
            return inboxDataList;
        }
    }

    public bool Loading {
        get { return RefreshRequest != null || claimAllInProgress; }
    }

    /// <summary>
    /// Set through this property so every change notifies loading listeners.
    /// </summary>
    private APIGetInbox RefreshRequest {
        get { return refreshRequest; }
        set {
            refreshRequest = value;
            if(OnLoadingStatusChanged != null) {
                OnLoadingStatusChanged();
            }
        }
    }

    private bool ClaimAllInProgress {
        get { return claimAllInProgress; }
        set {
            claimAllInProgress = value;
            if(OnLoadingStatusChanged != null) {
                OnLoadingStatusChanged();
            }
        }
    }

    private DateTime lastReadTime = DateTime.MinValue;
    private bool lastReadTimeLoaded = false;
    /// <summary>
    /// Read from client settings once; a stored 0 or missing value leaves DateTime.MinValue, so
    /// every message counts as unread. The setter saves only when the value changes.
    /// </summary>
    private DateTime LastReadTime {
        get {
            if(!lastReadTimeLoaded) {
                double read = ClientSetting.Instance.GetClientSetting<double>(inboxLastReadLocalKey, 0);
                if(read > 0) {
                    lastReadTime = TimeManager.Instance.GetDateTimeFromTimestamp(read);
                }
                lastReadTimeLoaded = true;
            }
            return lastReadTime;
        }
        set {
            if(lastReadTime == value) {
                return;
            }
            lastReadTime = value;
            ClientSetting.Instance.SetClientSetting<double>(inboxLastReadLocalKey, TimeManager.Instance.GetTimestampFromDateTime(lastReadTime));
        }
    }

    public int NumberOfUnreadInboxMessages {
        get {
            if(inboxDataList == null) {
                return 0;
            }
            int unreadCount = 0;
            foreach(var entry in inboxDataList) {
                // Strictly later: a message created exactly at the read time counts as read.
                if(entry.create_time > LastReadTime) {
                    unreadCount++;
                }
            }
            return unreadCount;
        }
    }

    public int NumberOfInboxMessages {
        get {
            if(inboxDataList == null) {
                return 0;
            }
            return inboxDataList.Count;
        }
    }

    public InboxService() {
        RequestManager = new InboxClaimRequestsManager();
        // Claim results reach InboxService first, so ClaimAllCompleted can clear the loading flag
        // before forwarding.
        RequestManager.OnClaimed += ClaimCompleted;
        RequestManager.OnClaimAllCompleted += ClaimAllCompleted;
    }

    public void BlockRefreshing() {
        refreshBlockingCount++;
    }

    public void AllowRefreshing() {
        refreshBlockingCount--;
    }

    public void RefreshInboxData(Action callback = null) {
        // Returns silently when blocked; the callback parameter is not used.
        if(RefreshRequest != null || RequestManager.HasPendingClaimRequest || refreshBlockingCount > 0) {
            return;
        }
        RefreshRequest = new APIGetInbox(ApiHandleService<PlayerService>.Instance.player.user.uuid, RefreshInboxDataCompleted);
        NetworkManager.Instance.Send(RefreshRequest, false);
    }

    private void RefreshInboxDataCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) {
        // Cleared before handling the result, so Loading turns false and a new refresh can start
        // even after a failure.
        RefreshRequest = null;
        switch(backendResult) {
            case APIRequestClass.BackendResult.Success:
                ConsoleLog.Log("RefreshInboxDataCompleted:Success");
                var data = new APIGetInboxResult(backendResultData);
                UpdateInboxEntries(data.inboxItems);
                if(OnRefreshed != null) {
                    OnRefreshed(this, true);
                }
                if(OnNumberOfUnreadMessagesChanged != null) {
                    OnNumberOfUnreadMessagesChanged();
                }
                break;

            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("RefreshInboxDataCompleted:Fail");
                if(OnRefreshed != null) {
                    OnRefreshed(this, false);
                }
                break;
        }
    }

    private void UpdateInboxEntries(List<InboxEntryRO> entries) {
        if(entries == null) {
            entries = new List<InboxEntryRO>();
        }
        // Newest first; a null reply empties the list.
        inboxDataList = entries.OrderByDescending(entry => entry.create_time).ToList();
        loaded = true;
    }

    public void MarkAllAsRead() {
        // Uses game time, so only messages created after this call count as unread.
        LastReadTime = TimeManager.Instance.GetGameTime();
        if(OnNumberOfUnreadMessagesChanged != null) {
            OnNumberOfUnreadMessagesChanged();
        }
    }

    public Sprite GetMessageRewardSprite(InboxEntryRO inboxEntry) {
        // Character and Equipment rewards use their item icon; when that lookup finds nothing, or
        // for other inventory types, the sprite comes from SpriteManager by item_id.
        switch(inboxEntry.inventory_id) {
            case InventoryType.Character:
                PlayerCharacterRO receivedCharacter = new PlayerCharacterRO();
                receivedCharacter.character_cms_id = inboxEntry.item_id;
                if(receivedCharacter.itemInfo != null) {
                    return receivedCharacter.itemInfo.Icon;
                }
                break;
            case InventoryType.Equipment:
                PlayerEquipmentRO receivedEquipment = new PlayerEquipmentRO();
                receivedEquipment.equipment_cms_id = inboxEntry.item_id;
                if(receivedEquipment.itemInfo != null) {
                    return receivedEquipment.itemInfo.Icon;
                }
                break;
        }

        return SpriteManager.Instance.GetItemSprite(inboxEntry.item_id);
    }

    


    public void ClaimAll() {
        if(RefreshRequest != null) {
            return;
        }
        // ClaimAllInProgress turns on only when a request was actually sent; otherwise Loading
        // stays as it was.
        if(RequestManager.Claim(InboxDataList)) {
            ClaimAllInProgress = true;
        }
    }

    public void ClaimItem(InboxEntryRO inboxEntry) {
        if(inboxEntry == null) {
            return;
        }
        RequestManager.Claim(inboxEntry);
    }

    private void ClaimAllCompleted(bool success, List<InboxEntryRO> entries, PlayerRO result, string errorMessage) {
        // Cleared before forwarding, so OnClaimed listeners already see the batch claim as
        // finished.
        ClaimAllInProgress = false;
        ClaimCompleted(success, entries, result, errorMessage);
    }
    private void ClaimCompleted(bool success, List<InboxEntryRO> entries, PlayerRO result, string errorMessage) {
        if(OnClaimed != null) {
            OnClaimed(success, entries, result, errorMessage);
        }
    }
}
