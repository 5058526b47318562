/// <summary>
/// Another player whose character helps in a level, with the character they lend.
/// </summary>
public class HelperPlayerVO
{
	public int uuid;
	public string username;
	public string facebook_id;
	public PlayerCharacterRO character;

	/// <summary>
	/// True when the helper is one of the player's Facebook friends who play the game.
	/// </summary>
	public bool IsFacebookFriend()
	{
		if (string.IsNullOrEmpty(facebook_id))
		{
			return false;
		}
		return ApiHandleService<FacebookService>.Instance.facebookPlayerFriends.ContainsKey(facebook_id);
	}
}
