/*
 * Sends friend requests to the game backend and reports through stored callbacks.
 * UpdateSocialFriends posts friend ids with operation "add". GetSocialFriends answers at once when
 * SocialFriendsService already holds friends; otherwise it fetches them, stores them and links
 * each friend to the levels they played. Each callback pair is kept in fields and cleared as it
 * fires, so a second call before the reply replaces the first caller's callbacks.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SocialNetworkManager : ApiHandleService<SocialNetworkManager> {
    private Action successUpdateFriendsCallback;
    private Action failUpdateFriendsCallback;
    private Action successGetFriendsCallback;
    private Action failGetFriendsCallback;

    /// <summary>
    /// Only the callback that fires is cleared; the other of its pair stays until the next call
    /// overwrites it.
    /// </summary>
    private void RaiseUpdateFriendsSuccessCallback() {
        if(successUpdateFriendsCallback != null) {
            successUpdateFriendsCallback();
            successUpdateFriendsCallback = null;
        }
    }

    private void RaiseUpdateFriendsFailCallback() {
        if(failUpdateFriendsCallback != null) {
            failUpdateFriendsCallback();
            failUpdateFriendsCallback = null;
        }
    }

    private void RaiseGetFriendsSuccessCallback() {
        if(successGetFriendsCallback != null) {
            successGetFriendsCallback();
            successGetFriendsCallback = null;
        }
    }

    private void RaiseGetFriendsFailCallback() {
        if(failGetFriendsCallback != null) {
            failGetFriendsCallback();
            failGetFriendsCallback = null;
        }
    }

    public void UpdateSocialFriends(string[] friendIds, string socialNetwork, Action successCallback, Action failCallback) {
        successUpdateFriendsCallback = successCallback;
        failUpdateFriendsCallback = failCallback;
        // The operation is always "add" here.
        APIUpdateSocialFriends request = new APIUpdateSocialFriends(friendIds, socialNetwork, "add", UpdateFriendsCompleted);
        
        NetworkManager.Instance.Send(request, false);
    }

    private void UpdateFriendsCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request) {
        switch(result) {
            case APIRequestClass.BackendResult.Success:
                // A body whose success field is 1 counts as success; any other value, including a
                // missing field left at 0, raises the fail callback.
                if(resultData != null) {
                    APIUpdateSocialFriends.UpdateFriendsResult updateFriendsResult = JsonMapper.ToObject<APIUpdateSocialFriends.UpdateFriendsResult>(resultData);
                    if(updateFriendsResult.success == 1) {
                        RaiseUpdateFriendsSuccessCallback();
                    } else {
                        RaiseUpdateFriendsFailCallback();
                    }
                } else {
                    ConsoleLog.LogError("UpdateFriendsCompleted[ProcessingFail] > result data is empty");
                    RaiseUpdateFriendsFailCallback();
                }
                break;

            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("UpdateFriendsCompleted[Fail] > " + resultData);
                RaiseUpdateFriendsFailCallback();
                break;
        }
    }
    
    public void GetSocialFriends(string socialNetwork, Action successCallback, Action failCallback) {
        successGetFriendsCallback = successCallback;
        failGetFriendsCallback = failCallback;
        //Get cached data
        if(SocialFriendsService.Instance.friends.Count > 0) {
            RaiseGetFriendsSuccessCallback();
            return;
        }
        APIGetFriends request = new APIGetFriends(socialNetwork, GetFriendsCompleted);
        
        NetworkManager.Instance.Send(request, false);
    }

    private void GetFriendsCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request) {
        switch(result) {
            case APIRequestClass.BackendResult.Success:
                if(resultData != null) {
                    List<PlayerRO> socialFriends = JsonMapper.ToObject<List<PlayerRO>>(resultData);
                    // Replaces the cached list, so the next GetSocialFriends call answers from it.
                    SocialFriendsService.Instance.friends = socialFriends;
                    SetFriendsStatisticsForLevels(socialFriends);
                    RaiseGetFriendsSuccessCallback();
                } else {
                    ConsoleLog.LogError("GetSocialFriends[ProcessingFail] > result data is empty");
                    RaiseGetFriendsFailCallback();
                }
                break;

            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("GetSocialFriends[Fail] > " + resultData);
                RaiseGetFriendsFailCallback();
                break;
        }
    }

    /// <summary>
    /// For each friend, every played level that has a Level is stored in that level's
    /// friendsPlayed, and only the highest-index one in friendsStack, both keyed by friend.
    /// Example: levels with index 3, 7 and 5 give friendsPlayed on all three and friendsStack on 7
    /// only. Entries with a null Level are skipped.
    /// </summary>
    private void SetFriendsStatisticsForLevels(List<PlayerRO> friends) {
        foreach(PlayerRO friend in friends) {
            foreach(FriendPlayedLevelVO friendLevelHistory in friend.played_levels) {
                if(friendLevelHistory.Level != null) {
                    friendLevelHistory.player = friend;
                    friendLevelHistory.Level.friendsPlayed[friend] = friendLevelHistory;
                }
            }
            FriendPlayedLevelVO friendStackPlayedHistory = null;
            foreach(FriendPlayedLevelVO friendLevelHistory in friend.played_levels) {
                if(friendLevelHistory.Level != null) {
                    // Strictly greater, so with equal indexes the first entry is kept.
                    if(friendStackPlayedHistory == null || friendLevelHistory.Level.index > friendStackPlayedHistory.Level.index) {
                        friendStackPlayedHistory = friendLevelHistory;
                    }
                }
            }
            if(friendStackPlayedHistory != null) {
                friendStackPlayedHistory.Level.friendsStack[friend] = friendStackPlayedHistory;
            }
        }
    }
}
