/*
 * Keeps the level catalogue read from the CMS info, with each level's name, description, scouting
 * text and drop list, and tracks map progress in currentLevel, lastLevel and hasProgress.
 * InitLevelsData must run after the CMS info is loaded; it sorts the catalogue, adds fake friend
 * scores and fills the text and drop-list dictionaries. Friend and progress loads go through
 * RunApi, which queues them by name and runs one at a time behind serviceIsBusy, freeing it when
 * each response arrives. Other requests store their callbacks in requestCallbacks before sending,
 * and their handlers update the player from the response and then run those callbacks with the
 * result.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelService : ApiHandleService<LevelService>
{
    public delegate void GetFriendsLevelFinished(bool success);
    public event GetFriendsLevelFinished GetFriendsLevelFinishedEvent;

    public delegate void LevelsLoaded();
    public event LevelsLoaded LevelsLoadedEvent;

    public event System.Action ReloadFriendsLevels;

    /// <summary>
    /// Level id read by GetPlayingLevel and both start-data builders, and sent by FinishNormalLevel
    /// and FinishSpecialEventLevel.
    /// </summary>
    public string playLevelId;
    public LevelComponent levelComponent;
    /// <summary>
    /// These four dictionaries are keyed by level id and filled by InitLevelsData.
    /// </summary>
    public Dictionary<string, MultiLanguageTextVO> levels_name = new Dictionary<string, MultiLanguageTextVO>();
    public Dictionary<string, MultiLanguageTextVO> levels_description = new Dictionary<string, MultiLanguageTextVO>();
    public Dictionary<string, MultiLanguageTextVO> levels_scouting = new Dictionary<string, MultiLanguageTextVO>();
    public Dictionary<string, List<string>> levels_drop_list = new Dictionary<string, List<string>>();

    /// <summary>
    /// Returns the CMS info's own list, so sorting or changing entries here changes the shared
    /// catalogue.
    /// </summary>
    List<LevelVO> Levels
    {
        get { return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.levels; }
    }

    public int CurrentLevel
    {
        get { return currentLevel; }
    }

    public bool HasProgress
    {
        get
        {
            return this.hasProgress;
        }
    }

    public int LastLevel
    {
        get
        {
            return this.lastLevel;
        }
    }

    int friendSpriteToGet;
    int friendSpriteGetted;
    /// <summary>
    /// Set while a queued friend or progress load is in flight; RunNextApi starts nothing until
    /// ApiFinishedWorking clears it.
    /// </summary>
    bool serviceIsBusy;
    /// <summary>
    /// One past the highest level index played or finished in order; starts at 1 and is reset to 1
    /// before each progress load.
    /// </summary>
    int currentLevel = 1;
    int lastLevel;
    /// <summary>
    /// True only when the last LevelFinished call finished the level at currentLevel;
    /// PreventProgressOnMap also clears it.
    /// </summary>
    bool hasProgress;
    /// <summary>
    /// Keyed by API name; queuing the same name again before it runs adds its success and fail callbacks to the waiting entry's.
    /// </summary>
    Dictionary<string, System.Action[]> APIsToRun = new Dictionary<string, Action[]>();

    /// <summary>
    /// Team id and helper saved by SetSelectedMembers and read by GetLevelStartData.
    /// </summary>
    int selectedTeam;
    PlayerCharacterRO selectedHelper;


    public List<LevelVO> GetAllLevels()
    {
        return this.Levels;
    }

    /// <summary>
    /// Only resets currentLevel to 1; the level data itself is prepared by InitLevelsData.
    /// </summary>
    public bool Init()
    {
        this.currentLevel = 1;

        ConsoleLog.Log("Load level data completed!");

        return true;
    }

    public void InitLevelsData()
    {
        // Sorts the shared CMS list in place, so GetAllLevels afterwards returns levels in
        // ascending index order.
        this.Levels.Sort((LevelVO s1, LevelVO s2) => s1.index.CompareTo(s2.index));

        // Fake friends are appended, not replaced, so each call to InitLevelsData adds another
        // full set to every level.
        this.CreateFakeFriends();

        // Removing before adding keeps ClearFriends subscribed once even when InitLevelsData runs
        // more than once.
        ApiHandleService<FacebookService>.Instance.FacebookLogoutEvent -= ClearFriends;
        ApiHandleService<FacebookService>.Instance.FacebookLogoutEvent += ClearFriends;

        // Raised before the dictionaries below are filled, so a handler calling GetLevelName
        // during it sees only entries from an earlier call.
        if (LevelsLoadedEvent != null)
            LevelsLoadedEvent();

        // Entries for which Parse returns null are skipped, and a repeated id overwrites the
        // earlier entry; the same holds for the two loops below.
        foreach (JsonData values in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.levels_name)
        {
            MultiLanguageTextVO vo = MultiLanguageTextVO.Parse(values);
            if (vo != null) this.levels_name[vo.id] = vo;
        }

        foreach (JsonData values in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.levels_description)
        {
            MultiLanguageTextVO vo = MultiLanguageTextVO.Parse(values);
            if (vo != null) this.levels_description[vo.id] = vo;
        }

        foreach (JsonData values in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.levels_scouting)
        {
            MultiLanguageTextVO vo = MultiLanguageTextVO.Parse(values);
            if (vo != null) this.levels_scouting[vo.id] = vo;
        }

        foreach (LevelsDropListVO values in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.levels_drop_list)
        {
            // Rows with no id or no drop list are skipped; drop_list holds a JSON array of
            // strings, so ["a","b"] becomes a two-item list.
            if (string.IsNullOrEmpty(values.id) || string.IsNullOrEmpty(values.drop_list)) continue;
            List<string> vo = LitJson.JsonMapper.ToObject<List<string>>(values.drop_list);
            this.levels_drop_list[values.id] = vo;
        }


    }

    /// <summary>
    /// Logout handler: empties each level's friend id list, then raises ReloadFriendsLevels.
    /// </summary>
    void ClearFriends()
    {
        foreach (LevelVO level in Levels)
        {
            level.friendFBIDOnLevel.Clear();
        }

        if (ReloadFriendsLevels != null)
            ReloadFriendsLevels();
    }

    void CreateFakeFriends()
    {
        foreach (LevelVO level in Levels)
        {
            // With totalNumberOfFakeFriends = 3, each level gets ids fake_friend_1 to
            // fake_friend_3 with scores from Util.GetRandomRange(50, 500).
            int numFriend = GameConfig.Instance.totalNumberOfFakeFriends;
            for (int i = 1; i <= numFriend; ++i)
            {
                FriendScoreVO friend = new FriendScoreVO();
                friend.fbid = "fake_friend_" + i;
                friend.score = Util.GetRandomRange(50, 500);
                friend.fake = true;

                level.fakeFriends.Add(friend);
            }

            // Negating the comparison puts the highest score first, so 120, 480, 75 becomes 480,
            // 120, 75.
            level.fakeFriends.Sort((s1, s2) => -1 * s1.score.CompareTo(s2.score));
        }
    }

    /// <summary>
    /// Queues an API by name and tries to run it at once; RunNextApi dispatches only
    /// "LoadFriendsLevel" and "LoadLevelProgress".
    /// </summary>
    public void RunApi(string apiName, params System.Action[] callbacks)
    {
        System.Action[] queued;
        if (APIsToRun.TryGetValue(apiName, out queued))
        {
            // Callbacks are indexed (success, fail), so each index is combined with the waiting one's.
            queued = queued ?? new System.Action[0];
            callbacks = callbacks ?? new System.Action[0];
            System.Action[] merged = new System.Action[Math.Max(queued.Length, callbacks.Length)];
            for (int i = 0; i < merged.Length; i++)
                merged[i] = (i < queued.Length ? queued[i] : null) + (i < callbacks.Length ? callbacks[i] : null);
            callbacks = merged;
        }
        // A name that is not yet waiting is stored with its callbacks as given, which may be null.
        APIsToRun[apiName] = callbacks;
        this.RunNextApi();
    }

    /// <summary>
    /// Called at the end of each queued load, whether it succeeded or failed, so the next waiting
    /// entry can start.
    /// </summary>
    void ApiFinishedWorking()
    {
        this.serviceIsBusy = false;
        RunNextApi();
    }

    void RunNextApi()
    {
        // Does nothing while a load is in flight; ApiFinishedWorking picks up the waiting entry
        // later.
        if (!this.serviceIsBusy && APIsToRun.Count > 0)
        {
            // When both names are waiting, dictionary enumeration order decides which runs first.
            // Removing an entry inside the loop works only because each branch returns straight
            // after.
            foreach (var pair in APIsToRun)
            {
                // The entry is removed, so a later RunApi with the same name starts a new entry
                // instead of merging into this running one.
                if (pair.Key == "LoadFriendsLevel")
                {
                    APIsToRun.Remove(pair.Key);
                    LoadFriends(pair.Value);
                    this.serviceIsBusy = true;
                    return;
                }

                if (pair.Key == "LoadLevelProgress")
                {
                    LoadLevelProgress(pair.Value);
                    APIsToRun.Remove(pair.Key);
                    this.serviceIsBusy = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Can also be called directly, outside the queue; its response handler still calls
    /// ApiFinishedWorking.
    /// </summary>
    public void LoadLevelProgress(System.Action[] callbacks)
    {
        ApiHandleService<LevelService>.Instance.requestCallbacks = callbacks;

        // Reset so UpdatePlayedLevel rebuilds currentLevel from scratch out of the returned played
        // levels.
        this.currentLevel = 1;
        APIUserLevelsInfo api = new APIUserLevelsInfo(OnAPIUserLevelsInfo);
        NetworkManager.Instance.Send(api, false);
    }

    void OnAPIUserLevelsInfo(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                {
                    try
                    {
                        JsonData data = JsonMapper.ToObject(backendResultData);
                        // A success response without "played_levels" leaves every level unchanged.
                        // A parse error is logged, and the callbacks still run with Success.
                        if (data.Keys.Contains("played_levels"))
                        {
                            List<PlayedLevelsVO> playedLevel = JsonMapper.ToObject<List<PlayedLevelsVO>>(data["played_levels"].ToJson());
                            foreach (PlayedLevelsVO level in playedLevel)
                            {
                                UpdatePlayedLevel(level);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ConsoleLog.LogErrorFormat("Can not parse world map level. {0} : data {1}", e.Message, backendResultData);
                    }
                }
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("APIUserLevelsInfo >> Fail");
                break;
        }

        // Runs for every result, including parse failures and results other than Success or Fail.
        this.RunCallback(backendResult);
        ApiFinishedWorking();
    }

    /// <summary>
    /// Success path of LoadFriends: raises GetFriendsLevelFinishedEvent with true, then
    /// ReloadFriendsLevels, before the stored callbacks run.
    /// </summary>
    void SetFrindsLevel()
    {
        if (GetFriendsLevelFinishedEvent != null)
            GetFriendsLevelFinishedEvent(true);

        if (ReloadFriendsLevels != null)
            ReloadFriendsLevels();

        this.RunCallback(APIRequestClass.BackendResult.Success);

        // Frees the queue only after RunCallback, so a queued load cannot replace
        // requestCallbacks first.
        this.ApiFinishedWorking();
    }


    /// <summary>
    /// Both outcomes use requestCallbacks: SetFrindsLevel runs them with Success and the failure
    /// lambda with Fail, and both then free the queue.
    /// </summary>
    public void LoadFriends(System.Action[] callbacks)
    {
        this.requestCallbacks = callbacks;
        Singleton<FacebookSocialService>.Instance.GetFriendsInfo(SetFrindsLevel, () => { this.RunCallback(APIRequestClass.BackendResult.Fail); ApiFinishedWorking(); });
    }

    /// <summary>
    /// Matches LevelVO.index, not the position in the list; logs an error and returns null when no
    /// level matches.
    /// </summary>
    public LevelVO GetLevel(int levelIndex)
    {
        int index = Levels.FindIndex(s1 => s1.index.Equals(levelIndex));
        if (index > -1)
        {
            return Levels[index];
        }

        ConsoleLog.LogErrorFormat("GetLevel : index {0} is not found.", levelIndex);
        return null;
    }

    /// <summary>
    /// Unlike the index overload, a missing id only logs a warning before returning null.
    /// </summary>
    public LevelVO GetLevel(string levelID)
    {
        int index = Levels.FindIndex(s1 => s1.id.Equals(levelID));
        if (index > -1)
        {
            return Levels[index];
        }

        ConsoleLog.LogWarningFormat("GetLevel : {0} is not found.", levelID);
        return null;
    }

    /// <summary>
    /// Returns null when playLevelId is unset or names no level.
    /// </summary>
    public LevelVO GetPlayingLevel()
    {
        return this.GetLevel(playLevelId);
    }

    /// <summary>
    /// Copies the server's scores and play count, and moves currentLevel past the highest index
    /// seen: played indices 1, 2 and 5, starting from currentLevel 1, give 2, 3 and then 6. Unknown
    /// level ids are ignored.
    /// </summary>
    public void UpdatePlayedLevel(PlayedLevelsVO playedLevel)
    {
        int index = Levels.FindIndex(s1 => s1.id.Equals(playedLevel.level_id));
        if (index > -1)
        {
            Levels[index].LastScore = playedLevel.last_score;
            Levels[index].MaxScore = playedLevel.max_score;
            Levels[index].PlayCount = playedLevel.play_count;

            if (Levels[index].index >= currentLevel)
            {
                currentLevel = Levels[index].index + 1;
            }


        }
    }

    public int GetTotalPlayCount()
    {
        int totalPlayCount = 0;

        // A catalogue that is not loaded counts as zero plays.
        if (Levels != null)
        {
            foreach (LevelVO level in Levels)
            {
                totalPlayCount += level.PlayCount;
            }
        }

        return totalPlayCount;
    }

    /// <summary>
    /// Stores a map position on the level with that index; unknown indices are ignored.
    /// </summary>
    public void UpdateWorldPosition(int levelIndex, Vector3 position)
    {
        int index = Levels.FindIndex(s1 => s1.index.Equals(levelIndex));
        if (index > -1)
        {
            Levels[index].worldPosition = position;
        }
    }

    /// <summary>
    /// Uses the lobby's character list as returned, not the team and helper chosen through
    /// SetSelectedMembers.
    /// </summary>
    public LevelStartData GetLevelCoopStartData()
    {
        LevelVO levelVO = GetLevel(playLevelId);
        LevelStartData levelStartData = new LevelStartData(levelVO);

        List<PlayerCharacterRO> listTemplate = LobbyManager.Instance.GetPlayerCharacterList();

        levelStartData.playerCharacterList = listTemplate;

        return levelStartData;
    }

    public void SetSelectedMembers(int teamId, PlayerCharacterRO helper)
    {
        this.selectedTeam = teamId;
        this.selectedHelper = helper;
    }

    /// <summary>
    /// Builds the party from the team saved by SetSelectedMembers plus the optional helper.
    /// </summary>
    public LevelStartData GetLevelStartData()
    {
        LevelVO levelVO = GetLevel(playLevelId);
        LevelStartData levelStartData = new LevelStartData(levelVO);

        List<PlayerCharacterRO> listTemplate = new List<PlayerCharacterRO>();

        List<TeamCharacterRO> teamCharacters = CSharpSingleton<TeamService>.Instance.GetTeamCharacters(selectedTeam);
        // Team members are ordered by position, so positions 2, 0, 1 become 0, 1, 2, and the
        // helper is appended after them.
        teamCharacters.Sort((s1, s2) =>
        {
            return s1.position.CompareTo(s2.position);
        });

        foreach (TeamCharacterRO r in teamCharacters)
        {
            // Items that are missing or are not a PlayerCharacterRO are dropped, so the list may
            // be shorter than the team.
            PlayerCharacterRO playerCharacterRO = CSharpSingleton<InventoryService>.Instance.GetItem(r.iuid) as PlayerCharacterRO;
            if (playerCharacterRO != null) listTemplate.Add(playerCharacterRO);
        }

        if (this.selectedHelper != null)
        {
            // The flag is set on the stored helper object and is not cleared here.
            selectedHelper.isHelper = true;
            listTemplate.Add(selectedHelper);
        }

        levelStartData.playerCharacterList = listTemplate;

        return levelStartData;
    }

    /// <summary>
    /// Records a finished level: adds one play, sets MaxScore to the given value as is, and sets
    /// lastLevel to the level's index.
    /// </summary>
    public void LevelFinished(string levelID, int maxScore)
    {
        int index = Levels.FindIndex(s1 => s1.id.Equals(levelID));

        if (index > -1)
        {
            Levels[index].PlayCount += 1;
            Levels[index].MaxScore = maxScore;

            this.lastLevel = Levels[index].index;

            // Only finishing the level at currentLevel advances progress: with currentLevel 4,
            // finishing index 4 gives 5 and sets hasProgress, while replaying index 2 clears
            // hasProgress and leaves 4.
            if (Levels[index].index == currentLevel)
            {
                currentLevel = Levels[index].index + 1;
                this.hasProgress = true;
            }
            else
            {
                this.PreventProgressOnMap();
            }
        }
    }

    public void PreventProgressOnMap()
    {
        this.hasProgress = false;
    }

    [Obsolete]
    public void FinishNormalLevel(int score, int chestSC1, int totalEnemiesDefeated, int highestDamage, string chestCharacterMap, bool isHelperFromFriend, System.Action[] callbacks)
    {
        ApiHandleService<LevelService>.Instance.requestCallbacks = callbacks;
        APILondonFinishNormalLevel api = new APILondonFinishNormalLevel(playLevelId,
                                                                        score,
                                                                        chestSC1,
                                                                        totalEnemiesDefeated,
                                                                        highestDamage,
                                                                        chestCharacterMap,
                                                                        isHelperFromFriend,
                                                                        OnFinishNormalLevelCallBacked);
        NetworkManager.Instance.Send(api, false);
    }

    [Obsolete]
    public void FinishSpecialEventLevel(int score, int chestSC1, int chestTP, int totalEnemiesDefeated, int highestDamage, string chestCharacterMap, System.Action[] callbacks)
    {
        ApiHandleService<LevelService>.Instance.requestCallbacks = callbacks;
        // The special-event finish reuses OnFinishNormalLevelCallBacked for its response.
        APILondonFinishSpecialEvent api = new APILondonFinishSpecialEvent(playLevelId,
                                                                        score,
                                                                        chestSC1,
                                                                        chestTP,
                                                                        totalEnemiesDefeated,
                                                                        highestDamage,
                                                                        chestCharacterMap,
                                                                        OnFinishNormalLevelCallBacked);
        NetworkManager.Instance.Send(api, false);
    }

    [Obsolete]
    void OnFinishNormalLevelCallBacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {

        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(backendResultData));
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("DoCallback >> Fail");
                break;
        }

        this.RunCallback(backendResult);
    }

    /// <summary>
    /// Callbacks are stored in requestCallbacks and run by OnFinishCallBacked with the backend
    /// result.
    /// </summary>
    public void FinishLevel(string levelId, string rewardItemJson, string balanceJson, int score, string statJson, int battleWin, int usedFriendsHelper, params System.Action[] callbacks)
    {
        ApiHandleService<LevelService>.Instance.requestCallbacks = callbacks;
        APIFinishLevel api = new APIFinishLevel(levelId, rewardItemJson, balanceJson, score, statJson, battleWin, usedFriendsHelper, OnFinishCallBacked);
        NetworkManager.Instance.Send(api, false);
    }

    void OnFinishCallBacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                PlayerRO playerRO = PlayerRO.Parse(backendResultData);
                // Reward characters and equipment from the response go to GachaService before the
                // player is updated; a failed response changes neither.
                ApiHandleService<GachaService>.Instance.rewardCharacters = playerRO.characters;
                ApiHandleService<GachaService>.Instance.rewardEquipments = playerRO.equipments;
                ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerRO);
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("DoCallback >> Fail");
                break;
        }

        this.RunCallback(backendResult);
    }

    /// <summary>
    /// Sends a continue request with no level id; on success the response updates the player, then
    /// the stored callbacks run.
    /// </summary>
    public void ContinueLevel(params System.Action[] callbacks)
    {
        ApiHandleService<LevelService>.Instance.requestCallbacks = callbacks;
        APIContinueLevel api = new APIContinueLevel(OnContinueCallBacked);
        NetworkManager.Instance.Send(api, false);
    }

    void OnContinueCallBacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {

        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                PlayerRO playerRO = PlayerRO.Parse(backendResultData);
                ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(playerRO);
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("DoCallback >> Fail");
                break;
        }

        this.RunCallback(backendResult);
    }

    /// <summary>
    /// This getter and the next two return an empty string for a null, empty or unknown id.
    /// </summary>
    public string GetLevelName(string id)
    {
        if (!string.IsNullOrEmpty(id) && this.levels_name.ContainsKey(id))
        {
            return this.levels_name[id].GetMessage();
        }
        return string.Empty;
    }

    public string GetLevelDescription(string id)
    {
        if (!string.IsNullOrEmpty(id) && this.levels_description.ContainsKey(id))
        {
            return this.levels_description[id].GetMessage();
        }
        return string.Empty;
    }

    public string GetLevelScouting(string id)
    {
        if (!string.IsNullOrEmpty(id) && this.levels_scouting.ContainsKey(id))
        {
            return this.levels_scouting[id].GetMessage();
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the cached list itself, so a caller's changes alter the stored drop list; returns
    /// null for an unknown id.
    /// </summary>
    public List<string> GetLevelsDropList(string id)
    {
        if (!string.IsNullOrEmpty(id) && this.levels_drop_list.ContainsKey(id))
        {
            return this.levels_drop_list[id];
        }
        return null;
    }
}
