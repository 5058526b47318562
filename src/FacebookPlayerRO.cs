/*
 * Facebook player record whose write-only picture property lets LitJson map the nested
 * picture.data.url JSON into the inherited avatarUrl; a null picture leaves avatarUrl unchanged.
 */
using UnityEngine;
using LitJson;

public class FacebookPlayerRO : SocialPlayerRO {
    public FacebookPlayerPicture picture {
        set {
            if(value != null) {
                avatarUrl = value.data.url;
            }
        }
    }

    public class FacebookPlayerPicture {
        public FacebookPlayerPictureData data;
    }

    public class FacebookPlayerPictureData {
        public string url;
    }
}
