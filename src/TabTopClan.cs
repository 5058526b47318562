/*
 * Clan leaderboard tab. On Start it clears the list, shows a modal loader and requests the top
 * clans. The first callback closes the loader and adds one TopClanItem per entry, ranked from 1 in
 * the order the service returns them; the other two callbacks only close the loader.
 */
using System;
using UnityEngine;

public class TabTopClan : TabVerticalListContent
{
	// Use this for initialization
	void Start()
	{
		LoadTopClan();
	}

	void LoadTopClan()
	{
		EraseList(list.transform);

		LondonLoaderModal loader = LondonLoaderModal.Init();
		loader.Show();

		LondonClanLeaderboardService.LoadTopClan(new Action[] { () =>
		{
			loader.CloseAllDialogs();
			var i = 1;
			foreach (TopClanEntryVO vo in ApiHandleService<LondonClanLeaderboardService>.Instance.GetTopClanEntry())
			{
				var listItem = TopClanItem.CreateItem(list);
                listItem.SetLabel(i, vo);
                i++;
			}
		}, () =>
		{
			loader.CloseAllDialogs();
		}, () =>
		{
			loader.CloseAllDialogs();
		}});
	}
}
