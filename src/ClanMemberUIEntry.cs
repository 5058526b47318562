/*
 * Fills one row of a clan member list with rank, name, localized role, trophies and a level
 * derived from experience. It tints the background when the row belongs to the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanMemberUIEntry : MonoBehaviour
{
	public Text placementText;
	public Text userNameText;
	public Text roleText;
	public Text trophyNumberText;
	public Text userLevelText;
	public Image backgroundImage;

	private int memberUUID;

	public void SetupInfo(ClanMemberVO clanMember, int index)
	{
		this.placementText.text = (index + 1).ToString();
		this.userNameText.text = clanMember.username;
		// The role word key is built from the numeric role ID; for example, role ID 2 gives
		// "clan_role_2".
		this.roleText.text = CSharpSingleton<GameWordService>.Instance.GameWords("clan_role_" + (int)clanMember.memberRole.roleID);
		this.trophyNumberText.text = clanMember.trophies.ToString();
		this.userLevelText.text = UserService.Instance.GetUserLevelVOByExp(clanMember.exp).user_level.ToString();
		this.memberUUID = clanMember.uuid;

		if(this.memberUUID == PlayerService.Instance.player.user.uuid)
		{
			ChangeToUserEntry();
		}
	}

	private void ChangeToUserEntry()
	{
		backgroundImage.color = new Color(168.0f/255.0f, 1.0f, 168.0f/255.0f, 200.0f/255.0f);
	}
}
