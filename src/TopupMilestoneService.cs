/*
 * Tracks top-up reward milestones. Init fills localized name and description tables from CMS info,
 * GetMileStone fetches the player's gift-point total and claimed ids, and ClaimMileStone asks the
 * backend to claim one. Both requests go through NetworkManager and report back through completion
 * handlers that forward to callbacks saved in fields, so only the most recent caller of each
 * request is notified. The unlock and claim checks read the last successful fetch, so GetMileStone
 * has to complete before they mean anything; until then both return false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class TopupMilestoneService : ApiHandleService<TopupMilestoneService>
{
    private Action claimSuccessCallback;
    private Action<string> claimFailCallback;
    private Action<APIGetMileStone.GetMileStoneResult> getSuccessCallback;
    private Action<string> getFailCallback;
    public APIGetMileStone.GetMileStoneResult lastGetMileStoneResult { get; protected set; }
    public bool getMileStoneDone;
    public Dictionary<string, MultiLanguageTextVO> milestones_name = new Dictionary<string, MultiLanguageTextVO>();
    public Dictionary<string, MultiLanguageTextVO> milestones_description = new Dictionary<string, MultiLanguageTextVO>();

    public void Init()
    {
        // Entries that fail to parse are skipped, and a repeated id overwrites the earlier entry.
        foreach (JsonData item in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.milestones_name)
        {
            MultiLanguageTextVO parseItem = MultiLanguageTextVO.Parse(item);
            if (parseItem != null)
            {
                milestones_name[parseItem.id] = parseItem;
            }
        }
        foreach (JsonData item in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.milestones_description)
        {
            MultiLanguageTextVO parseItem = MultiLanguageTextVO.Parse(item);
            if (parseItem != null)
            {
                milestones_description[parseItem.id] = parseItem;
            }
        }
    }

    public bool IsRewardClaimed(TopupMilestoneVO milestone)
    {
        if (lastGetMileStoneResult != null)
        {
            return lastGetMileStoneResult.claimed.Contains(milestone.id);
        }
        return false;
    }

    /// <summary>
    /// A milestone is unlocked once the fetched total reaches its threshold: a total of 500 unlocks
    /// milestones at 300 or 500 but not at 600.
    /// </summary>
    public bool IsRewardUnlocked(TopupMilestoneVO milestone)
    {
        if (lastGetMileStoneResult != null)
        {
            return lastGetMileStoneResult.totalGiftPoint >= milestone.gift_point;
        }
        return false;
    }

    #region Claim
    public void ClaimMileStone(string milestoneId, Action successCallback, Action<string> failCallback)
    {
        // The callbacks are kept in fields rather than captured, so a second claim sent before the
        // first completes replaces them and the first caller hears nothing.
        claimSuccessCallback = successCallback;
        claimFailCallback = failCallback;

        APIClaimMileStone request = new APIClaimMileStone(milestoneId, OnClaimMileStoneCompleted);
        NetworkManager.Instance.Send(request, false);
    }

    private void OnClaimMileStoneCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        // Result values other than Success and Fail fall through with no callback.
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:

                if (claimSuccessCallback != null)
                {
                    claimSuccessCallback();
                }

                break;
            case APIRequestClass.BackendResult.Fail:

                ConsoleLog.LogError("OnClaimMileStoneCompleted[Fail] > " + backendResultData);
                if (claimFailCallback != null)
                {
                    claimFailCallback(backendResultData);
                }

                break;
        }
    }

    #endregion

    #region Get

    public void GetMileStone(Action<APIGetMileStone.GetMileStoneResult> successCallback, Action<string> failCallback)
    {
        this.getMileStoneDone = false;
        getSuccessCallback = successCallback;
        getFailCallback = failCallback;

        APIGetMileStone request = new APIGetMileStone(OnGetMileStoneCompleted);
        NetworkManager.Instance.Send(request, false);
    }

    private void OnGetMileStoneCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        // This flag is set on either outcome, so it marks completion rather than success; callers
        // can poll it.
        this.getMileStoneDone = true;
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:

                var getMileStoneResult = JsonMapper.ToObject<APIGetMileStone.GetMileStoneResult>(backendResultData);
                // Only a successful response replaces the cached result; after a failure the
                // previous result stays in place.
                lastGetMileStoneResult = getMileStoneResult;
                if (getSuccessCallback != null)
                {
                    getSuccessCallback(getMileStoneResult);
                }

                break;
            case APIRequestClass.BackendResult.Fail:

                ConsoleLog.LogError("OnGetMileStoneCompleted[Fail] > " + backendResultData);
                if (getFailCallback != null)
                {
                    getFailCallback(backendResultData);
                }

                break;
        }
    }

    #endregion

    public string GetName(string id)
    {
        // An unknown or empty id yields an empty string rather than throwing.
        if (!string.IsNullOrEmpty(id) && milestones_name.ContainsKey(id))
        {
            return milestones_name[id].GetMessage();
        }
        return string.Empty;
    }

    public string GetDescription(string id)
    {
        if (!string.IsNullOrEmpty(id) && milestones_description.ContainsKey(id))
        {
            return milestones_description[id].GetMessage();
        }
        return string.Empty;
    }
}
