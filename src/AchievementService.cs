/*
 * Builds one rank-ordered chain of achievements per group_id from the CMS achievement list, and
 * handles backend requests for claimed ids, property values, property saves and claims.
 * ProcessAchievements must run before GetClaimedAchievements, because claimed ids and claim
 * handlers are applied only to branches that already exist. A successful claimed-ids response
 * marks claims, attaches claim handlers, then requests property values. Those values are applied
 * without being sent back, and then isPropertiesLoadedOnce is set. From then on, every
 * AddToProperty or UpdateProperty call passes the whole properties dictionary to a save request.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class AchievementService : ApiHandleService<AchievementService>
{
    /// <summary>
    /// Keyed by property name. UpdateProperty and AddToProperty only change keys already present
    /// and only log a warning for others, so entries must exist before progress can be recorded.
    /// </summary>
    public Dictionary<string, AchievementProperty> propertiesDictionary = new Dictionary<string, AchievementProperty>();

    /// <summary>
    /// Stays false until the first properties response has been parsed. While false, property
    /// changes are kept locally but no save request is sent.
    /// </summary>
    public bool isPropertiesLoadedOnce { get; protected set; }
    public List<AchievementVO> AllAchievements { get { return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.achievement_detail; } }
    /// <summary>
    /// Rebuilt and re-sorted on every read, so callers get a new list each time.
    /// </summary>
    public List<AchievementVO> VisibleAchievements { get { return ReturnVisibleList(); } }
    
    /// <summary>
    /// Raised only from ProcessAchievements, before the branches are cleared. OnAchievementsChanged
    /// is raised after every branch has been rebuilt.
    /// </summary>
    public event Action OnAchievementsChanging;
    public event Action OnAchievementsChanged;
    
    /// <summary>
    /// One branch per group_id, holding every achievement of that group.
    /// </summary>
    Dictionary<int, AchievementTreeBranch> achievementBranches = new Dictionary<int, AchievementTreeBranch>();
    
    public void ProcessAchievements()
    {
        if (OnAchievementsChanging != null)
            OnAchievementsChanging();
        
        // Branches are rebuilt from the CMS list. The dictionary is cleared first, so a group_id
        // that is no longer present loses its old branch.
        achievementBranches.Clear();
        // Grouping keeps CMS order inside each group, and the branch constructor then sorts by
        // rank. Example: entries with group_id 3, 1, 3 give group 3 two items and group 1 one
        // item.
        var group = new Dictionary<int, List<AchievementVO>>();
        foreach (var achievement in AllAchievements)
        {
            if (!group.ContainsKey(achievement.group_id)) group[achievement.group_id] = new List<AchievementVO>();
            group[achievement.group_id].Add(achievement);
        }

        foreach (var achievementList in group)
        {
            // Each list here is newly built, so sorting it inside the branch constructor does not
            // reorder the CMS list.
            achievementBranches[achievementList.Key] = new AchievementTreeBranch(achievementList.Value);
        }

        if (OnAchievementsChanged != null)
            OnAchievementsChanged();
    }
    
    //fetch 2 lists
    //1. fetch list of claimed achievements
    //2. fetch property list
    public void GetClaimedAchievements(params Action[] callbacks)
    {
        // requestCallbacks is a single field on the service, so ClaimAchievement or a second load
        // started before this one finishes replaces these callbacks. waitingCallbacks is set to 2
        // for the two responses this load involves.
        requestCallbacks = callbacks;
        waitingCallbacks = 2;
        
        APIGetAchievements apiRequestAchievementData = new APIGetAchievements (GetClaimedAchievementsCallback);
        Singleton<NetworkManager>.Instance.Send (apiRequestAchievementData);
    }

    void GetClaimedAchievementsCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        // The three steps run in this order inside the success delegate, so the properties request
        // is sent only after a successful claimed-ids response.
        ProcessBackendResponse (backendResult, backendResultData, delegate(JsonData jsonData)
        {
            ParseClaimedAchievements(jsonData);
            // Runs after ParseClaimedAchievements, so IsClaimed flags are already set when the
            // handlers are attached.
            SubscribeAllAchievements();
            GetAchievementProperties(requestCallbacks);
        }, failText: "Error on loading achievement progress", showPopupOnFail: true);
    }

    void SubscribeAllAchievements()
    {
        foreach (var branch in achievementBranches.Values)
        {
            branch.SubscribeAchievements();
        }
    }

    void ParseClaimedAchievements(JsonData jsonData)
    {
        for (int i = 0; i < jsonData["achievements"].Count; i++)
        {
            // The JSON element's string form is used as the id and must equal an AchievementVO.id
            // exactly to be marked claimed.
            var id = jsonData["achievements"][i].ToString();
            // Ids are expected as text_groupId_...; the second underscore-separated part must be
            // an int, or this throws. Ids of groups not in current content are skipped.
            var groupID = int.Parse(id.Split('_')[1]);
            AchievementTreeBranch branch;
            if (achievementBranches.TryGetValue(groupID, out branch))
                branch.SetClaimedAchievement(id);
        }
    }

    /// <summary>
    /// Property values received here overwrite the local ones through UpdateProperty with sending
    /// turned off, so loading them never triggers a save.
    /// </summary>
    public void GetAchievementProperties(Action[] callbacks)
    {
        APIGetAchievementProperties apiRequestPropertiesData = new APIGetAchievementProperties ( 
        delegate(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
        {
            ProcessBackendResponse (backendResult, backendResultData, delegate(JsonData jsonData)
            {
                ParseAchievementProperties (jsonData);
            }, failText: "Error on loading achievement properties", showPopupOnFail: true); 
        });
        Singleton<NetworkManager>.Instance.Send (apiRequestPropertiesData);
    }

    /// <summary>
    /// Each value is read as text and parsed with float.Parse, so a non-numeric value throws
    /// FormatException. Keys not already in propertiesDictionary only log a warning.
    /// </summary>
    void ParseAchievementProperties(JsonData jsonData)
    {
        var properties = jsonData["achievement_data"];
        if (properties != null)
            foreach (string key in properties.Keys) 
                UpdateProperty (key, float.Parse(properties [key].ToString ()), false);
        
        // Set after the loop, so none of the values applied above are sent back, even on the first
        // load.
        isPropertiesLoadedOnce = true;
    }
 
    List<AchievementVO> ReturnVisibleList()
    {
        var list = new List<AchievementVO>();
        
        foreach(var branch in achievementBranches.Values)
            list.Add(branch.GetVisibleAchievement());
        
        // Unlocked achievements come first, and all others follow. List.Sort is not stable, so the
        // order inside each of these two sets is not guaranteed.
        list.Sort(delegate (AchievementVO x, AchievementVO y)
        {
            if (x.IsUnlocked && !y.IsUnlocked) return -1;
            if (y.IsUnlocked && !x.IsUnlocked) return 1;
            return 0;
        });
        
        return list;
    }

    public void AddToProperty(string propertyName, float amount, bool sendToBackend = true)
    {
        if (ApiHandleService<AchievementService>.Instance.propertiesDictionary.ContainsKey(propertyName))
        {
            // The new total is the stored value plus amount. Example: a stored value of 3 with
            // amount 2 calls UpdateProperty with 5, which also sends a save if properties have
            // loaded.
            UpdateProperty(propertyName, propertiesDictionary[propertyName].value + amount, sendToBackend);
        }
        else
        {
            ConsoleLog.LogWarning("AchievementService.UpdateProperty : The property " + propertyName + " doesn't exist.");
        }
    }
    public void UpdateProperty(string propertyName, float value, bool sendToBackend = true)
    {
        if (ApiHandleService<AchievementService>.Instance.propertiesDictionary.ContainsKey(propertyName))
        {
            ApiHandleService<AchievementService>.Instance.propertiesDictionary[propertyName].Update(value);
        
            // Each change sends its own request carrying the full dictionary. Changes are not
            // batched.
            if (sendToBackend && isPropertiesLoadedOnce)
            {
                APISaveAchievementData apiRequestSavePropertyData = new APISaveAchievementData (
                    propertiesDictionary, UpdatePropertyCallback );
                Singleton<NetworkManager>.Instance.Send (apiRequestSavePropertyData);
            }
        }
        else
        {
            ConsoleLog.LogWarning("AchievementService.UpdateProperty : The property " + propertyName + " doesn't exist.");
        }
    }

    void UpdatePropertyCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        // Both delegates are empty, so a save response changes no local state. Only the fail text
        // and the popup flag have any effect.
        ProcessBackendResponse (backendResult, backendResultData, delegate()
        {
           
            }, delegate () {
           
            }, "Error on saving property", true);
    }

    public void ClaimAchievement(AchievementVO achievement, Action[] callbacks)
    {
        requestCallbacks = callbacks;
        // The request carries only the achievement id. Marking the achievement as claimed locally
        // is not done in this flow.
        APIClaimAchievement claimAchievementRequest = new APIClaimAchievement ( achievement.id, OnAchievementClaimed);
        Singleton<NetworkManager>.Instance.Send (claimAchievementRequest);
    }

    void OnAchievementClaimed(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        ProcessBackendResponse(backendResult, backendResultData, delegate()
        {
            // The success body is parsed as player data and applied to the player service.
            var playerData = PlayerRO.Parse(backendResultData);
            ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerData);
        }, failText: "Error on claiming achievement", showPopupOnFail: true);
    }
    
    /// <summary>
    /// Holds one group's achievements as a linear chain rooted at the lowest rank.
    /// </summary>
    class AchievementTreeBranch
    {
        public LinearTreeNode<AchievementVO> rootNode;

        /// <summary>
        /// Sorts the given list in place by ascending rank. The list must be non-empty because
        /// element 0 becomes the root. Groups built by ProcessAchievements always hold at least one
        /// item.
        /// </summary>
        public AchievementTreeBranch(List<AchievementVO> achievements)
        {
            //sort based on rank ascending
            achievements.Sort(delegate(AchievementVO x, AchievementVO y)
            {
                return x.rank.CompareTo(y.rank);
            });
            //establish tree node binded to VO
            rootNode = new LinearTreeNode<AchievementVO>(achievements[0]);
            rootNode.AddLinearChildrenByList(achievements, true);
        }

        public void SubscribeAchievements()
        {
            rootNode.BroadcastToAllChildren(delegate(AchievementVO ach)
            {
                ach.SubscribeToEvents();
                ach.AchievementClaimEvent += delegate ()
                {
                    // The handler captures ach and calls through the service singleton, passing
                    // the achievement's own callback list.
                    ApiHandleService<AchievementService>.Instance.ClaimAchievement(ach, ach.AchievementClaimCallbacks);
                };
                return true;
            });
        }

        public void SetClaimedAchievement(string id)
        {
            rootNode.BroadcastToAllChildren(delegate(AchievementVO ach)
            {
                if (ach.id == id)
                {
                    ach.IsClaimed = true;
                    return false;
                }
                return true;
            });
        }

        public AchievementVO GetVisibleAchievement()
        {
            return rootNode.GetNodeThatMatchesCondition(delegate(AchievementVO ach)
            {
                return !ach.IsClaimed;
            });
        }
    }
}
