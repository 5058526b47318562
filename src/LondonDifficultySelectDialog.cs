/*
 * Difficulty choice of a special event with several levels: one row per level with its stamina
 * cost and the number of open co-op rooms; a row sets the level to play and opens the game type
 * choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LondonDifficultySelectDialog : InfinityVerticalList
{
	public static string entryPrefabName = "DifficultyUIEntry";

	private SpecialEventsVO specialEvent;
	/// <summary>
	/// Holds one row per level, in the order FillList creates them.
	/// </summary>
	private List<DifficultyUIEntry> entries = new List<DifficultyUIEntry>();

	public static LondonDifficultySelectDialog Init(MainDialogsSet ds)
	{
		return Init<LondonDifficultySelectDialog>("LondonSimpleDarkDialog", ds, "DarkDifficultySelectDialog");
	}

	public void SetSpecialEvent(SpecialEventsVO specialEvent)
	{
		this.specialEvent = specialEvent;
	}

	public override void InitializeDialog()
	{
		disableYCNButtonsContainer = true;
		disableQuestionButton = true;
		base.InitializeDialog();
	}

	protected override void Showing()
	{
		base.Showing();
		// SetSpecialEvent must be called before the dialog shows, or specialEvent is null here.
		title.text = specialEvent.EventName;
		FillList();

		// Subscribes before sending, so the reply has a handler. One request asks for the room ids
		// of all rows at once.
		ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent += GetLobbyCountCompleted;
		LobbyCountObject lobbyCountObject = new LobbyCountObject();
		foreach (DifficultyUIEntry entry in entries)
		{
			lobbyCountObject.r.Add(ApiHandleService<LobbyService>.Instance.GetLevelRoomId(entry.Level.id, entry.Level.difficulty));
		}
		ApiHandleService<LobbyService>.Instance.GetLevelLobbyCount(lobbyCountObject);
	}

	protected override void Closing()
	{
		base.Closing();
		// Unsubscribed on both close and destroy. Removing a handler that is already gone is
		// harmless in C#.
		UnSubscribeEvent();
	}

	private void OnDestroy()
	{
		UnSubscribeEvent();
	}

	private void FillList()
	{
		EraseList(list.transform);
		entries.Clear();
		foreach (SpecialDataVO levelData in specialEvent.LevelData)
		{
			DifficultyUIEntry entry = Util.CreatePrefab<DifficultyUIEntry>(entryPrefabName, list.transform);
			entry.Init(levelData.level_id);
			// entry is a new local on each pass, so each button selects its own row.
			entry.button.onClick.AddListener(() => SelectLevel(entry));
			entries.Add(entry);
		}
	}

	private void GetLobbyCountCompleted(bool success, Dictionary<string, int> lobbyCounts, Exception ex)
	{
		// A null map leaves the rows' counts as they were.
		if (lobbyCounts == null)
		{
			return;
		}
		foreach (DifficultyUIEntry entry in entries)
		{
			int count;
			string roomId = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(entry.Level.id, entry.Level.difficulty);
			// A room missing from the reply is shown as 0.
			entry.SetLobbyCount(lobbyCounts.TryGetValue(roomId, out count) ? count : 0);
		}
	}

	private void SelectLevel(DifficultyUIEntry entry)
	{
		// Unsubscribes first, so a late count reply does not update rows that are being hidden.
		UnSubscribeEvent();
		ApiHandleService<LevelService>.Instance.playLevelId = entry.LevelId;
		// Read before Hide and handed on to the mode dialog.
		int? lobbyCount = entry.LobbyCount;
		Hide(() =>
		{
			GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().ShowSelectLevelModeDialog(lobbyCount);
		});
	}

	private void UnSubscribeEvent()
	{
		ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent -= GetLobbyCountCompleted;
	}
}
