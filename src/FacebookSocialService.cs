/*
 * Holds the Facebook data that FacebookNetworkManager fills and forwards friend calls.
 * GetFacebookFriends loads from Facebook; SaveFriendsIdsToBackend sends the ids in playingFriends;
 * GetFriendsInfo asks the game backend. SaveFriendsIdsToBackend sends an empty array unless
 * GetFacebookFriends has already filled playingFriends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanmeTra;

public class FacebookSocialService : LanmeTra.Singleton.Singleton<FacebookSocialService> {
    public FacebookPlayerRO player;
    public List<FacebookPlayerRO> playingFriends = new List<FacebookPlayerRO>();
    public List<FacebookPlayerRO> invitableFriends = new List<FacebookPlayerRO>();
    public List<FacebookPlayerRO> players = new List<FacebookPlayerRO>();

    public void GetFacebookFriends(Action successCallback, Action failCallback) {
        FacebookNetworkManager.Instance.GetUserData(successCallback, failCallback);
    }

    public void SaveFriendsIdsToBackend(Action successCallback, Action failCallback) {
        SocialNetworkManager.Instance.UpdateSocialFriends(GetFrindsIds(), "facebook", successCallback, failCallback);
    }

    public void GetFriendsInfo(Action successCallback, Action failCallback) {
        SocialNetworkManager.Instance.GetSocialFriends("facebook", successCallback, failCallback);
    }

    /// <summary>
    /// Keeps friend order; an empty list gives an empty array.
    /// </summary>
    private string[] GetFrindsIds() {
        List<string> ids = new List<string>();
        foreach(FacebookPlayerRO friend in playingFriends) {
            ids.Add(friend.id);
        }
        return ids.ToArray();
    }
}
