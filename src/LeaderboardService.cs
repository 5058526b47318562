/*
 * Loads the leaderboard from the backend and keeps the parsed entries. LoadLeaderboard stores the
 * caller's callbacks in requestCallbacks and sends the request. The response's "leaderboard" array
 * is parsed as T and kept as a LeaderboardEntryVO list, so callers choose the entry subtype.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

public class LeaderboardService : ApiHandleService <LeaderboardService>{

	private List<LeaderboardEntryVO> leaderboardEntries;

	public List<LeaderboardEntryVO> LeaderboardEntries
	{
		get {
			return leaderboardEntries;
		}
	}

	public void LoadLeaderboard<T>(Action[] callbacks) where T : LeaderboardEntryVO {
		requestCallbacks = callbacks;
		APILeaderboardGet request = new APILeaderboardGet(OnLeaderboardDataRetrieved<T>);
		NetworkManager.Instance.Send(request, false);
	}

	void OnLeaderboardDataRetrieved<T>(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) where T : LeaderboardEntryVO {

		ProcessBackendResponse(backendResult, backendResultData, (response) => {
			var objList = JsonMapper.ToObject<List<T>>(response["leaderboard"].ToJson());
			leaderboardEntries = objList.Cast<LeaderboardEntryVO>().ToList();
		}, null, "Error while getting leaderboard", true);
	}
}
