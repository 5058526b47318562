/*
 * Holds friend lists shared by the social code and loads friend avatars from Facebook profile
 * textures. A backend uuid is mapped to a Facebook id through FacebookService, then to a
 * FacebookHelper user, whose texture becomes a centered sprite. LoadAvatarSprite reports through
 * OnAvatarLoaded and keeps a list of pending uuids so the same avatar is not requested twice at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialFriendsService {

    public delegate void OnAvatarLoadedHandler(SocialFriendsService sender, int uuid, Sprite avatar);
    public event OnAvatarLoadedHandler OnAvatarLoaded;

    /// <summary>
    /// Nested creates the single instance on first access.
    /// </summary>
    public static SocialFriendsService Instance { get { return Nested.instance; } }
    public List<PlayerRO> friends = new List<PlayerRO>();
    public List<SocialPlayerRO> invitableFriends = new List<SocialPlayerRO>();

    private List<int> pendingAvatarUsers = new List<int>();

    private Sprite GetSpriteFromTexture(Texture texture) {
        if(texture == null) {
            return null;
        }
        // The cast requires a Texture2D; the sprite covers the whole texture with its pivot at the
        // center.
        Sprite avatar = Sprite.Create((Texture2D) texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        return avatar;
    }

    private FacebookHelper.FacebookUser GetFacebookUser(int uuid) {
        Dictionary<string, FacebookPlayerFriendVO> socialPlayers = ApiHandleService<FacebookService>.Instance.facebookPlayerFriends;
        // First match wins; no match gives null.
        FacebookPlayerFriendVO player = socialPlayers.Values.Where(friend => friend.uuid.Equals(uuid)).FirstOrDefault();
        if(player == null || string.IsNullOrEmpty(player.fb_id)) {
            return null;
        }
        string fbId = player.fb_id;
        List<FacebookHelper.FacebookUser> socialFriends = Singleton<FacebookHelper>.Instance.GetFacebookPlayerFriendData();
        FacebookHelper.FacebookUser facebookUser = socialFriends.Where(friend => friend.fbId == fbId).FirstOrDefault();
        return facebookUser;
    }

    public Sprite GetCachedFriendAvatarSprite(int uuid) {
        FacebookHelper.FacebookUser facebookUser = GetFacebookUser(uuid);
        if(facebookUser == null) {
            return null;
        } else {
            return GetSpriteFromTexture(facebookUser.ProfileTexture);
        }
    }

    public void LoadAvatarSprite(int uuid) {
        if(pendingAvatarUsers.Contains(uuid)) {
            return;
        }
        FacebookHelper.FacebookUser facebookUser = GetFacebookUser(uuid);
        if(facebookUser == null) {
            // A uuid with no Facebook user gets a null sprite at once, so a waiting listener is
            // still answered.
            if(OnAvatarLoaded != null) {
                OnAvatarLoaded(this, uuid, null);
            }
            return;
        }
        pendingAvatarUsers.Add(uuid);
        facebookUser.GetPictureTexture(false, (fbid, texture) => {
            // Removed before the event, so a handler may request the same avatar again.
            pendingAvatarUsers.Remove(uuid);
            if(OnAvatarLoaded != null) {
                Sprite avatar = GetSpriteFromTexture(texture);
                OnAvatarLoaded(this, uuid, avatar);
            }
        });
    }

    private class Nested {
        /// <summary>
        /// Passing true lets Activator use a non-public constructor.
        /// </summary>
        static internal readonly SocialFriendsService instance = (SocialFriendsService) Activator.CreateInstance(typeof(SocialFriendsService), true);
    }
}
