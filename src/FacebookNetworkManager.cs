/*
 * Fetches the signed-in Facebook user, friends and invitable friends in one Graph API call, then
 * stores the parsed result in FacebookSocialService and SocialFriendsService. GetUserData saves
 * the two callbacks in fields, builds the query from the two string helpers and sends it.
 * GetUserDataCallback parses the reply and raises either the success or the fail callback. Each
 * Raise method clears its field after calling it, and a second GetUserData before the reply
 * arrives replaces the stored callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook;
using LanmeTra;
using LitJson;

public class FacebookNetworkManager : LanmeTra.Singleton.Singleton<FacebookNetworkManager> {
    private Action successCallback;
    private Action failCallback;

    /// <summary>
    /// Clears only the success callback; the fail callback stays set until the next GetUserData
    /// overwrites it.
    /// </summary>
    private void RaiseSuccessCallback() {
        if(successCallback != null) {
            successCallback();
            successCallback = null;
        }
    }

    private void RaiseFailCallback() {
        if(failCallback != null) {
            failCallback();
            failCallback = null;
        }
    }

    private string GetQueryFriendString() {
        string queryFriendPicture =  string.Empty;
        int iconSize = 128;
        queryFriendPicture = string.Format("picture.width({0}).height({0})", iconSize);
        // Yields
        // "friends.limit(5000).fields(id,name,first_name,last_name,gender,picture.width(128).height(128))",
        // so each friend comes with a 128 by 128 picture URL.
        string queryFriend = string.Format("friends.limit(5000).fields(id,name,first_name,last_name,gender,{0})", queryFriendPicture);
        return queryFriend;
    }

    private string GetQueryInvitableFriendString() {
        string queryInvitablePicture =  string.Empty;
        int iconSize = 128;
        queryInvitablePicture = string.Format("picture.width({0}).height({0})", iconSize);
        string queryInvitableFriend = string.Format("invitable_friends.limit(5000).fields(id,name,first_name,last_name,gender,{0})", queryInvitablePicture);
        return queryInvitableFriend;
    }

    public void GetUserData(Action successCallback, Action failCallback) {
        this.successCallback = successCallback;
        this.failCallback = failCallback;
        
        // Graph API field expansion nests both friend lists inside /me, so one request returns the
        // player, friends and invitable friends.
        string query = string.Format(
            "/me?fields=id,name,{0},{1}",
            GetQueryFriendString(),
            GetQueryInvitableFriendString()
        );
        ConsoleLog.Log("GetUserData() >> " + query);

        FB.API(query, HttpMethod.GET, GetUserDataCallback);
    }

    private void GetUserDataCallback(FBResult result) {
        bool isReturnPlayer = false;
        ConsoleLog.Log("GetUserDataCallback");
        try {
            if(result.Error != null) {
                ConsoleLog.LogErrorFormat("FacebookHelper >> GetUserDataCallback >> Error: {0}", result.Error);
                RaiseFailCallback();
            } else {
                ConsoleLog.LogFormat("FacebookHelper >> GetUserDataCallback >> Result: {0}", result.Text);

                // While mapping, the picture setter on FacebookPlayerRO copies each nested picture
                // URL into avatarUrl.
                FacebookAPIResponse player = JsonMapper.ToObject<FacebookAPIResponse>(result.Text);
                if(player.friends != null) {
                    FacebookSocialService.Instance.playingFriends = player.friends.data;
                }
                if(player.invitable_friends != null) {
                    FacebookSocialService.Instance.invitableFriends = player.invitable_friends.data;
                    // Cast copies the list into a new one typed to the base record, so
                    // SocialFriendsService can hold players from any network.
                    SocialFriendsService.Instance.invitableFriends = FacebookSocialService.Instance.invitableFriends.Cast<SocialPlayerRO>().ToList();
                }

                FacebookSocialService.Instance.player = player;

                // players is friends plus the player, with the player last; without player.friends
                // it holds only the player.
                FacebookSocialService.Instance.players = new List<FacebookPlayerRO>();
                if(player.friends != null) {
                    FacebookSocialService.Instance.players.AddRange(player.friends.data);
                }
                FacebookSocialService.Instance.players.Add(player);

                RaiseSuccessCallback();
            }
        } catch(Exception e) {
            ConsoleLog.LogError("[FacebookHelper.GetUserDataCallback] " + e.ToString());
            RaiseFailCallback();
        }
    }
}
