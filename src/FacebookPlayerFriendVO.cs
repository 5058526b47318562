/// <summary>
/// A Facebook friend who plays the game (APIGetFriendsInfo "friends").
/// </summary>
public class FacebookPlayerFriendVO
{
	public string fb_id;
	public int uuid;
	public string username;
}
