/*
 * Shape of the Graph API /me reply that LitJson fills: the player's own fields plus two friend
 * lists, each wrapped in a data array.
 */
using System.Collections.Generic;
using LitJson;

public class FacebookAPIResponse : FacebookPlayerRO {
    public FacebookAPIResponseFriendsData friends;
    public FacebookAPIResponseFriendsData invitable_friends;
}

public class FacebookAPIResponseFriendsData {
    public List<FacebookPlayerRO> data;
}
