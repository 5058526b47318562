/*
 * Sends claim requests for inbox entries and tracks each in pendingClaimRequests until the backend
 * replies, then raises OnClaimed for single claims or OnClaimAllCompleted for batch claims. A
 * reply for a request no longer in that list is ignored. On success the entries are marked claimed
 * and other pending requests drop those entries, so they are not reported twice. On failure an
 * entry stays claimInProgress while another pending request still holds it.
 */
using System.Collections.Generic;
using UnityEngine;
using LanmeTra;

public class InboxClaimRequestsManager {
    public delegate void OnClaimedHandler(bool success, List<InboxEntryRO> entries, PlayerRO result, string errorMessage);
    public event OnClaimedHandler OnClaimed;
    public event OnClaimedHandler OnClaimAllCompleted;

    private List<APIClaimInbox> pendingClaimRequests = new List<APIClaimInbox>();

    public bool HasPendingClaimRequest {
        get {
            return pendingClaimRequests.Count > 0;
        }
    }

    /// <summary>
    /// Skips entries already claimed, in progress or of Gacha type, and returns false with nothing
    /// sent when none remain. Unlike the single-entry overload, it does not set claimInProgress on
    /// the entries it sends.
    /// </summary>
    public bool Claim(List<InboxEntryRO> entries) {
        if(entries == null) {
            return false;
        }
        var scanForProcessing = new List<InboxEntryRO>();
        foreach(var entry in entries) {
            if(entry.claimed || entry.claimInProgress || entry.type == InboxItemType.Gacha) {
                continue;
            }
            scanForProcessing.Add(entry);
        }
        if(scanForProcessing.Count == 0) {
            return false;
        }
        var request = new APIClaimInbox(scanForProcessing, ClaimAllCompleted);
        NetworkManager.Instance.Send(request, false);
        pendingClaimRequests.Add(request);
        return true;
    }

    /// <summary>
    /// No filter here: an entry already claimed or in progress is sent again, and claimInProgress
    /// is set after Send.
    /// </summary>
    public bool Claim(InboxEntryRO entry) {
        if(entry == null) {
            return false;
        }
        APIClaimInbox request = new APIClaimInbox(new List<InboxEntryRO>() { entry }, ClaimCompleted);
        NetworkManager.Instance.Send(request, false);
        entry.claimInProgress = true;
        pendingClaimRequests.Add(request);
        return true;
    }

    private void ClaimAllCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) {
        ProcessClaimCompleted(backendResult, backendResultData, request, true);
    }

    private void ClaimCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) {
        ProcessClaimCompleted(backendResult, backendResultData, request, false);
    }

    /// <summary>
    /// Walks backward so RemoveAt does not shift items not yet visited. Drops the finished request
    /// and any request emptied by removing the just-claimed entries. Example: pending A{1,2} and
    /// B{2}, A succeeds; B loses entry 2, is empty, and both are removed.
    /// </summary>
    private void RemoveDuplicateFromPending(APIClaimInbox claimedRequest, List<InboxEntryRO> entries) {
        for(int i = pendingClaimRequests.Count - 1; i >= 0; i--) {
            APIClaimInbox request = pendingClaimRequests[i];
            if(request != null && request != claimedRequest) {
                request.RemoveDuplicatedClaimed(entries);
            }
            if(request.Entries.Count == 0 || request == claimedRequest) {
                pendingClaimRequests.RemoveAt(i);
            }
        }
    }

    private void SetEntriesAsClaimed(List<InboxEntryRO> entries) {
        foreach(var entry in entries) {
            entry.claimInProgress = false;
            entry.claimed = true;
        }
    }

    /// <summary>
    /// True when any pending request still lists the entry; used to keep claimInProgress on entries
    /// another request is still claiming.
    /// </summary>
    private bool HasDuplicatePending(InboxEntryRO entry) {
        bool hasDuplicate = false;
        foreach(var request in pendingClaimRequests) {
            if(request.Entries.Contains(entry)) {
                hasDuplicate = true;
                break;
            }
        }
        return hasDuplicate;
    }

    private void ProcessClaimCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request, bool claimAll) {
        var req = request as APIClaimInbox;
        // A reply whose request was already dropped, for example as empty after another claim
        // succeeded, raises no event.
        if(req == null || !pendingClaimRequests.Contains(req)) {
            return;
        }
        bool claimSuccess = false;
        bool needOpenGachaScene = false;
        string errorMessage = request.ErrorMessage;
        var entries = req.Entries;
        PlayerRO player = null;
        try {
            switch(backendResult) {
                case APIRequestClass.BackendResult.Success:
                    ConsoleLog.Log("ClaimItemCompleted:Success");
                    player = PlayerRO.Parse(backendResultData);
                    RemoveDuplicateFromPending(req, entries);
                    SetEntriesAsClaimed(entries);
                    // Only the first entry's type decides the gacha path; batch claims filter
                    // Gacha out, so only a single-entry claim opens the gacha scene.
                    if(entries[0].type == InboxItemType.Gacha) {
                        needOpenGachaScene = true;
                        ApiHandleService<GachaService>.Instance.rewardCharacters = player.characters;
                        ApiHandleService<GachaService>.Instance.rewardEquipments = player.equipments;
                    }
                    ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(player);
                    claimSuccess = true;
                    break;

                case APIRequestClass.BackendResult.Fail:
                    ConsoleLog.LogError("ClaimItemCompleted:Fail");
                    // Removed before the loop so HasDuplicatePending checks only the other
                    // requests.
                    pendingClaimRequests.Remove(req);
                    foreach(var entry in entries) {
                        if(!HasDuplicatePending(entry)) {
                            entry.claimInProgress = false;
                        }
                    }
                    break;
            }
        } catch (System.Exception e) {
            // A parse error leaves claimSuccess false; the request is dropped from pending and its
            // entries are released like a failed reply.
            errorMessage = e.Message;
            pendingClaimRequests.Remove(req);
            foreach(var entry in entries) {
                if(!HasDuplicatePending(entry)) {
                    entry.claimInProgress = false;
                }
            }
        }
        // Player is null on failure; listeners get the request's own entries, which
        // RemoveDuplicateFromPending never changes for the finished request.
        if(claimAll && OnClaimAllCompleted != null) {
            OnClaimAllCompleted(claimSuccess, req.Entries, player, errorMessage);
        }
        if(!claimAll && OnClaimed != null) {
            OnClaimed(claimSuccess, req.Entries, player, errorMessage);
        }
        // Opened after the events, so listeners have handled the result before the scene changes.
        if(claimSuccess && needOpenGachaScene) {
            GameObject uimManager = GameObject.FindGameObjectWithTag("UIManager");
            UIManager uim = uimManager.GetComponent<UIManager>();
            uim.OpenGachaScene();
        }
    }
}
