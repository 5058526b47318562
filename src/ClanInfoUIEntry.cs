/*
 * Fills one row of a clan list from a ClanVO. When the row has a Button, a click raises
 * ClanEntryClickEvent with that clan's ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoUIEntry : MonoBehaviour
{
	public Text numberText;
	public Text clanNameText;
	public Text clanMembersText;
	public Text trophyNumberText;
	public Image clanBadgeImage;

	public delegate void ClanEntryClickHandler(string clanID);
	public event ClanEntryClickHandler ClanEntryClickEvent;

	private string clanID;

	public void SetupInfo(ClanVO clan, int index)
	{
		// The shown position is one-based: index 0 displays "1".
		this.numberText.text = (index + 1).ToString();
		this.clanNameText.text = clan.clan_name;
		this.clanMembersText.text = string.Format(CSharpSingleton<GameWordService>.Instance.GameWords("clan_list_members"), clan.GetMemberNumber(), ClanService.Instance.MaxClanMembers);
		this.trophyNumberText.text = clan.clan_points;
		this.clanBadgeImage.sprite = ClanUtils.GetBadgeSpriteByIndex(clan.clan_logo);
		this.clanID = clan.id;

		Button b = GetComponent<Button>();
		
		if(b != null)
		{
			// The listener reads the clanID field at click time, so it reports the ID from the
			// latest SetupInfo call.
			b.onClick.AddListener(()=>{
				
				if (ClanEntryClickEvent != null)
				{
					ClanEntryClickEvent(clanID);
				}
			});
		}
	}
}
