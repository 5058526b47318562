/*
 * Builds the scrolling list of summon events and keeps it in step with game time. While the gacha
 * tutorial lesson is unfinished, only the tutorial event is listed; otherwise every available
 * event from the service is listed, sorted by the service's comparison. Each row gets a poster
 * loaded by a retrying coroutine, a localized date range, and character avatars that open a
 * preview dialog. Update watches the tracked rows and, when an event has ended, drops it from the
 * service's available events and rebuilds the list. The shouldUpdate flag is set on initialization
 * and cleared after filling, so each initialization fills the list only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LondonGachaEventsDialog : InfinityVerticalList, ITutorialUIComponent
{
	/// <summary>
	/// Scratch value reused for each tracked row in Update: that event's end time minus the current
	/// game time, so a negative value means the event has ended.
	/// </summary>
	private TimeSpan timeDiff;
	/// <summary>
	/// Set by InitializeDialog and cleared at the end of FillList, so Showing rebuilds the rows
	/// only on the first show after an initialization.
	/// </summary>
	private bool shouldUpdate;
	/// <summary>
	/// Rows whose events are checked for expiry in Update. The tutorial event's row is never added,
	/// so it is never expired here.
	/// </summary>
	private List<GachaEventItem> gachaEventItemList = new List<GachaEventItem>();
	private List<GachaEventVO> gachaEvents = new List<GachaEventVO>();

	#region ITutorialUIComponent

	/// <summary>
	/// Tutorial listeners are attached straight to the dialog-ready event, so they fire whenever
	/// that event is raised.
	/// </summary>
	event EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}

	#endregion

	#region Init Function

	public static LondonGachaEventsDialog Init(MainDialogsSet ds)
	{
		return Init<LondonGachaEventsDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkGachaEvents");
	}

	#endregion	

	#region Unity
	/// <summary>
	/// Gets the tutorial button.
	/// </summary>
	/// <returns>The tutorial button.</returns>
	/// <param name="tutorialKey">Tutorial key.</param>
	public GameObject GetTutorialButton(string tutorialKey = null)
	{
		return tutorialButton;
	}

	/// <summary>
	/// Initializes the dialog.
	/// </summary>
	public override void InitializeDialog()
	{
		shouldUpdate = true;
		base.InitializeDialog();
	}

	/// <summary>
	/// Showing this instance.
	/// </summary>
	protected override void Showing()
	{
		base.Showing();
		if (shouldUpdate)
		{
			FillList();
		}
		// Raised on every show, even when the rows were not rebuilt.
		dialogEvents.RaiseDataLoadedEvent();
	}

	#endregion

	#region TimeDifference

	/// <summary>
	/// The cast truncates toward zero, so 90.7 seconds gives 90 and -0.5 seconds gives 0.
	/// </summary>
	private int GetTimeDifference(TimeSpan timeSpan)
	{
		return (int)timeSpan.TotalSeconds;
	}

	#endregion

	#region Tween
    /// <summary>
    /// Refreshs the dialog on event'
    /// </summary>
    private void RefreshDialog()
    {
        // The tracked rows are cleared before rebuilding because FillList only appends to this
        // list.
        gachaEventItemList.Clear();
        FillList();
    }
    #endregion

    private void Update()
    {
        // The scan runs only on frames where the time manager reports a new time.
        if (TimeManager.Instance.IsUpdated())
        {
            for (int i = 0; i < gachaEventItemList.Count; i++)
            {
                timeDiff = gachaEventItemList[i].gachaEvent.endDate - TimeManager.Instance.GetGameTime();
                if (timeDiff.TotalMilliseconds < 0)
                {
                    // Removing the event from the service's available events keeps it out of the
                    // rebuild, because FillList reads that same collection.
                    GachaEventService.Instance.GetAvailableGachaEvents().Remove(gachaEventItemList[i].gachaEvent.event_id);
                    RefreshDialog();
                }
            }
        }
    }

    /// <summary>
    /// Retries every 2 seconds until the image shows a sprite named after the event id. When the
    /// lookup returns null, the previous sprite is put back, so the old image stays visible until a
    /// match loads.
    /// </summary>
    private IEnumerator UpdateImage(Image item, string spriteName)
	{
		var tmp = item.sprite;

		while ((item.sprite.name != spriteName) && (item != null))
		{
			item.sprite = SpriteManager.Instance.GetImage(spriteName, false);

			if (item.sprite == null)
			{
				item.sprite = tmp;
			}
			yield return new WaitForSeconds(2);
		}
		yield return null;
	}

	#region FillList
	private void FillList()
	{
		EraseList(list.transform);
        gachaEvents.Clear();
        title.text = Util.GetWord("summon_now_button", "Summon");
        bool isTutorialGachaShown = false;

		// While the tutorial lesson is unfinished, only the tutorial event is listed. If that
		// event is not found, the normal events are listed instead.
		if (!TutorialService.Instance.IsLessonFinished(PlayGachaTutorial.TutorialKey))
		{
			GachaEventVO Data = GachaEventService.Instance.GetGachaEvent(GachaEventService.TutorialGacha);

			if (Data!= null)
			{
				gachaEvents.Add(Data);
                isTutorialGachaShown = true;
            }
			else
			{
				ConsoleLog.LogWarning($"GachaEventVO object for event id [{GachaEventService.TutorialGacha}] not found.");
			}
		}
        if (!isTutorialGachaShown)
        {
            foreach (GachaEventVO gachaEvent in GachaEventService.Instance.GetAvailableGachaEvents().Values)
            {
                gachaEvents.Add(gachaEvent);
            }
        }

        // The order comes from the service's comparison, not from the order of the
        // available-events collection.
        gachaEvents.Sort(GachaEventService.GetSortGachaEventsFunction());

        foreach (GachaEventVO gachaEvent in gachaEvents)
        {
            if (gachaEvent == null)
            {
                ConsoleLog.LogWarning("GachaEventVO object not found while filling list in LondonGachaEventsDialog");
                continue;
            }

            var item = GachaEventItem.CreateObject(list);

            if (item.characterList != null)
            {
                EraseList(item.characterList.transform);
            }

            item.SetGachaEvent(gachaEvent);

            var spriteName = gachaEvent.event_id;
            StartCoroutine(UpdateImage(item.eventPoster, spriteName));

            if (item.info != null)
            {
                item.info.text = Util.GetWord("gacha_character_chance_info", "Higher chance for these characters to appear");
            }

            var endDateTime = gachaEvent.endDate;

            // An end at midnight that differs from the start counts as an exclusive midnight, so
            // the shown last day moves back one. For example, an end at 00:00:00 on the 10th
            // shows as the 9th.
            if (endDateTime.TimeOfDay.TotalSeconds == 0 && endDateTime != gachaEvent.StartDate)
            {
                endDateTime = endDateTime.AddDays(-1);
            }
            // The date row is hidden only for an all-day event whose adjusted end equals its
            // start. For example, a start at 00:00 on the 10th and an end at 00:00 on the 11th
            // becomes an end on the 10th, so the row is hidden.
            item.eventDateContainer.SetActive(!gachaEvent.allDay || endDateTime != gachaEvent.StartDate);
            var startMonthStr = gachaEvent.StartDate.ToLocalTime().ToString("MMM");
            var endMonthStr = endDateTime.ToLocalTime().ToString("MMM");
            // Month abbreviations go through localization with themselves as the fallback. The
            // format takes start month, start day, end month and end day, for example "Mar 3 to
            // Mar 9", and all of them use local time.
            item.eventDate.text = string.Format(Util.GetWord("date_format", "{0} {1} to {2} {3}"),
                Util.GetWord(startMonthStr, startMonthStr), gachaEvent.StartDate.ToLocalTime().Day,
                Util.GetWord(endMonthStr, endMonthStr), endDateTime.ToLocalTime().Day);

            foreach (var character in gachaEvent.characterInfoList)
            {
                var playerCharacter = CharacterUtil.GetPlayerCharacter(character.char_id, 1);
                var src = playerCharacter.characterInfo.src;
                var elemental = playerCharacter.characterInfo.elemental;

                if (item.characterList != null)
                {
                    var characterAvatar = CharacterButton.CreateObject(item.characterList.gameObject);
                    characterAvatar.HideLevelBackground();
                    characterAvatar.SetImage(src);
                    characterAvatar.SetTitle(string.Empty);
                    characterAvatar.SetElement(elemental);
                    // Each handler captures its own playerCharacter, so each avatar opens the
                    // preview for its own character.
                    characterAvatar.button.onClick.AddListener(() =>
                    {
                        ClickCharacterItem(playerCharacter);
                    });
                }
            }

            // The tutorial event's single-summon button becomes the tutorial target, and its row
            // is left out of expiry tracking.
            if (gachaEvent.event_id == GachaEventService.TutorialGacha)
			{
				tutorialButton = item.singleGachaButton.gameObject;
			}
			else
			{
				gachaEventItemList.Add(item);
			}
        }

		shouldUpdate = false;
	}
	#endregion

	/// <summary>
	/// Click the character item.
	/// </summary>
	/// <param name="character">Character.</param>
	public void ClickCharacterItem(PlayerCharacterRO character)
	{
		// The preview dialog is created first and shown only after this dialog has finished
		// hiding.
		var characterDialog = LondonCharacterPreviewDialog.Init(dialogSet);
		characterDialog.SetCharacter(character);
		Hide(new ClosedDialogAction(() =>
		{
			characterDialog.Show();
		}));
	}
}
