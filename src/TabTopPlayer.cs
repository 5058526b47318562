/*
 * Player leaderboard tab. Start fills in the daily trophy decay note, requests the leaderboard and
 * adds a loader row to the list. On success the loader row is removed and one row is built per
 * entry, with the first three using their own prefabs; on failure the loader row is removed and
 * the service's error is shown. An empty leaderboard is replaced by a single row for the current
 * player.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TabTopPlayer : TabVerticalListContent
{
	public Text trophyDecayText;
	public GameObject topInfo;
	public GameObject topPlayerFirstPrefab;
	public GameObject topPlayerSecondPrefab;
	public GameObject topPlayerThirdPrefab;
	public GameObject topPlayerPrefab;

	private GameObject itemLoader;

	// Use this for initialization
	void Start()
	{
		if (trophyDecayText != null)
		{
			// The decay value is multiplied by 100 for display as a percent, so 0.5 shows 50%.
			var decay = GameConfig.Instance.DailyTrophyDecay * 100;
			trophyDecayText.text = string.Format(Util.GetWord("leaderboard_info_decay", "Trophies decrease by {0}% daily"), decay.ToString());			
		}
		LoadLeaderboard<LeaderboardEntryVO>();
		itemLoader = LoaderUI.Init(list.transform).gameObject;
		SetItemHeight(itemLoader);
	}

	private void LoadLeaderboard<T>() where T : LeaderboardEntryVO
	{
		//remove all childs if they all not topInfo
		if (list.transform.childCount > 0)
		{
			// Every child except the topInfo block is removed. Unity's Destroy takes effect at the
			// end of the frame, so destroying children while iterating over them is allowed.
			foreach (Transform child in list.transform)
			{
				if (child.gameObject != topInfo)
					Destroy(child.gameObject);
			}
		}

		ApiHandleService<LeaderboardService>.Instance.LoadLeaderboard<T>(new Action[] { () =>
		{
			Destroy(itemLoader);
			// Unity's null check on list catches a tab that was destroyed while the request was
			// pending.
			if (list != null)
			{
				var entries = ApiHandleService<LeaderboardService>.Instance.LeaderboardEntries;
				
				if (entries.Count == 0)
				{
					LeaderboardEntryVO entry = new LeaderboardEntryVO();
					entry.position = 1;
					entry.score = UserService.Instance.GetTrophyPoints();
					entry.exp = UserService.Instance.GetUserLevelVOByExp(UserService.Instance.Exp).user_level;
					entry.uuid = ApiHandleService<PlayerService>.Instance.player.user.uuid;
					// The placeholder goes into the service's own entry list, at position 1, with
					// the player's trophies, level and uuid.
					entries.Add(entry);
				}

				int i = 1;
				foreach (var item in entries)
				{
					TopPlayerItem listItem = null;

					// i is the 1-based rank: ranks 1 to 3 use the first, second and third prefabs,
					// and every later rank uses the common one.
					switch (i)
					{
						case 1:
              				listItem = Util.CreatePrefab<TopPlayerItem>(topPlayerFirstPrefab, list.transform);
							break;
						case 2:
							listItem = Util.CreatePrefab<TopPlayerItem>(topPlayerSecondPrefab, list.transform);
							break;
						case 3:
							listItem = Util.CreatePrefab<TopPlayerItem>(topPlayerThirdPrefab, list.transform);
							break;	
						default:
							listItem = Util.CreatePrefab<TopPlayerItem>(topPlayerPrefab, list.transform);
							break;
					}

					if (listItem != null)
					{
						listItem.SetLabel(i, item);
                        // The row needs the dialog for its click handler, which hides the dialog
                        // and opens the profile through its dialog set.
                        listItem.dialog = dialog;
                        listItem.SetOnClick(item.uuid);
					}
					i ++;
				}
			}
		}, () =>
		{
			Destroy(itemLoader);
			Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<LeaderboardService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		}});
	}
}
