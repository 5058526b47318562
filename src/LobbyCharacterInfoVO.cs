/// <summary>
/// A character a player brings into a co-op lobby, as the lobby players sync it.
/// </summary>
public struct LobbyCharacterInfoVO
{
	public string character_cms_id;
	public int level;
	public int grade;
	public string iuid;
	public int owner_id;
	public string playerName;
	public string characterImageSrc;
}
