using System.Collections.Generic;

/// <summary>
/// The Facebook friends the player invited, and those whose invitation was rewarded
/// (APIGetFacebookInvitedAndRewarded).
/// </summary>
public class FacebookInvitedFriendVO
{
	public List<string> invited = new List<string>();
	public List<string> rewarded = new List<string>();
}
