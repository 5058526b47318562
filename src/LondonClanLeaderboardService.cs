/*
 * Loads the top clan leaderboard from the backend and caches it. LoadTopClan stores the callbacks
 * on the singleton and sends the request. On success, the entries under "leaderboard" replace the
 * cached list, and the callbacks then run with the result. GetTopClanEntry sorts that cache and
 * returns it.
 */
using System.Collections.Generic;
using LitJson;
using System;

public class LondonClanLeaderboardService : ApiHandleService<LondonClanLeaderboardService>  {

    List<TopClanEntryVO> clanEntry;

    public LondonClanLeaderboardService() { }

    public static void LoadTopClan(Action[] callback)
    {
        LondonClanLeaderboardService.Instance.requestCallbacks = callback;
        APIGetTopClanLeaderboard api = new APIGetTopClanLeaderboard(Instance.OnTopClanLoaded);
        NetworkManager.Instance.Send(api, false);
    }

    void OnTopClanLoaded(APIRequestClass.BackendResult result, string resultData, APIRequestClass request){
        switch (result)
        {
            case APIRequestClass.BackendResult.Success:
                JsonData data = JsonMapper.ToObject(resultData);
                // A successful response without "leaderboard" keeps the previously cached list.
                if (data.Keys.Contains("leaderboard"))
                {
                    clanEntry = JsonMapper.ToObject<List<TopClanEntryVO>>(data["leaderboard"].ToJson());
                }
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.Log("DoCallback >> Fail to get Evolve result" + resultData);
                break;
        }

        this.RunCallback(result);
    }

	/// <summary>
	/// Gets the top clan entry order by score desc.
	/// </summary>
	/// <returns>The top clan entry.</returns>
	public List<TopClanEntryVO> GetTopClanEntry(){
        // Sorts the cached list in place and returns it, so all callers share one list; scores 10,
        // 30, 20 come back as 30, 20, 10. clanEntry stays null until a load succeeds with a
        // leaderboard.
        clanEntry.Sort((x,y)=>{return y.score.CompareTo(x.score);});
        return clanEntry;
    }
}
