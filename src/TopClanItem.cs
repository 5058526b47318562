/*
 * Clan leaderboard row, built from the TopClanItem prefab and labelled by SetLabel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TopClanItem : SimpleDialogButton
{
	public Text clanRank;
    public Text clanName;
    public Text clanMember;
    public Text clanScore;
    public Image clanBadge;

	public new static TopClanItem CreateItem(GameObject parent)
	{
		SimpleDialogButton.prefabName = "TopClanItem";
		return SimpleDialogButton.CreateButton<TopClanItem>(parent);
	}

    public void SetLabel(int rank, TopClanEntryVO entry)
    {
		this.clanRank.text = "#" + rank;
        this.clanName.text = entry.clan_name;
        // 12 members with a configured maximum of 30 shows "Members 12/30".
        this.clanMember.text = "Members " + entry.member + "/" + GameConfig.Instance.MaxNumberClanMembers;
        this.clanScore.text = entry.score.ToString();
           
        int logoIndex = 0;
        // A logo string that isn't an integer leaves logoIndex at 0, so the badge at index 0 is
        // shown.
        Int32.TryParse(entry.clan_logo, out logoIndex);
        clanBadge.sprite = ClanUtils.GetBadgeSpriteByIndex(logoIndex);
    }
}
