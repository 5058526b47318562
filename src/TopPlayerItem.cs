/*
 * Player leaderboard row. SetLabel fills in the rank, name, score and level, and shows the
 * localized "Me" instead of the name for the current player. SetOnClick makes the row hide the
 * owning dialog and then open that player's profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPlayerItem : SimpleDialogButton
{
	public Text playerRank;
	public Text playerName;
	public Text playerScore;
	public Text playerLevel;
	public Image backgroundImage;
	public Button button;
	public InfinityBaseDialogClass dialog;

	public new static TopPlayerItem CreateItem(GameObject parent)
	{
		SimpleDialogButton.prefabName = "TopPlayerItem";
		return SimpleDialogButton.CreateButton<TopPlayerItem>(parent);
	}

	public void SetOnClick(int playerUuid)
	{
		// Each call adds another listener. The dialog field must be set before a click, because
		// the handler reads it at that moment.
		this.button.onClick.AddListener(() =>
		{
            dialog.Hide(() => OpenProfile(playerUuid));
		});
	}

	public void SetLabel(int rank, LeaderboardEntryVO entry)
	{
		if (entry.uuid == ApiHandleService<PlayerService>.Instance.player.user.uuid)	
		{
			ChangeToUserEntry();
		}
		else
		{
			this.playerName.text = entry.username;
		}
		this.playerRank.text = rank.ToString();
		// The score gets digit grouping, so 12345 shows as "12,345" under an English culture.
		this.playerScore.text = entry.score.ToString("N0");
		this.playerLevel.text = UserService.Instance.GetUserLevelVOByExp(entry.exp).user_level + "";
	}

	public void ChangeToUserEntry()
	{
		this.playerName.text = Util.GetWord("top_player_me","Me");
	}

    private void OpenProfile(int uuid)
    {
        LondonProfileDialog profileDialog = LondonProfileDialog.Init(dialog.dialogSet, uuid);
        profileDialog.Show();
    }
}
