/*
 * Special events list that shows available events as playable items and upcoming ones as grayscale
 * scheduled items with notification toggles. The first Showing builds the list, collects a room id
 * for every level and difficulty, and asks the lobby service for lobby counts; later Showings only
 * refresh the counts. The controller holds the item lists, loads the images and can trigger
 * RefreshDialog, which re-sorts and rebuilds the list. Selecting an event opens a difficulty
 * picker or the level mode dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LondonSpecialEventsDialog : InfinityVerticalList
{
    public Shader grayScaleShader;
    public LondonSpecialEventsDialogController controller;
    private LobbyCountObject lobbyCountObject;
    private bool shouldUpdate;

    public static LondonSpecialEventsDialog Init(MainDialogsSet ds)
    {
        LondonSpecialEventsDialog dialog = Init<LondonSpecialEventsDialog>("LondonSimpleDarkDialog", ds, "DarkSpecialEventsDialog");
        return dialog;
    }

    public override void InitializeDialog()
    {
        // This is true before the first Showing so the list is built once; FillList clears it
        // afterwards.
        this.shouldUpdate = true;
        base.InitializeDialog();
        this.buttonsContainer.SetActive(false);
        this.controller.ClearNotificationBadges();
        // Badges are cleared while the list is open and set again by the controller when the
        // dialog is destroyed.
        SetOnDestroyAction(delegate ()
        {
            this.controller.SetNotifications();
        });
    }

    protected override void Showing()
    {
        base.Showing();
        // Reset to a single listener so repeated Showings do not stack refresh handlers.
        this.controller.onRefreshDialog.RemoveAllListeners();
        this.controller.onRefreshDialog.AddListener(RefreshDialog);
        ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent += GetLobbyCountCompleted;
        if (this.shouldUpdate)
        {
            this.FillList();
        }
        else
        {
            // shouldUpdate is false only after FillList has run, so lobbyCountObject already holds
            // the room ids.
            this.GetLobbyCount();
        }
    }

    void RefreshDialog()
    {
        this.controller.eventItemList.Clear();
        this.controller.eventItemScheduleList.Clear();
        // Sorts the shared event list in place by end date, earliest first, before rebuilding.
        Singleton<SpecialEventService>.Instance.availableEvents.Sort(delegate(SpecialEventsVO s1, SpecialEventsVO s2)
        {
            return s1.end_date.CompareTo(s2.end_date);
        });
        this.FillList();
    }

    void GetLobbyCount()
    {
        ApiHandleService<LobbyService>.Instance.GetLevelLobbyCount(lobbyCountObject);
    }

    void GetLobbyCountCompleted(bool success, Dictionary<string, int> lobbyCounts, Exception ex)
    {
        // The success flag and exception are not read. A null or empty result leaves the existing
        // counts untouched.
        if (lobbyCounts == null || lobbyCounts.Count == 0)
            return;
        foreach (EventItem eventItem in this.controller.eventItemList)
        {
            eventItem.lobbyCount.Init(eventItem.specialEvent, lobbyCounts);
        }
    }

    void FillList()
    {
        this.EraseList(this.list.transform);
        this.title.text = Util.GetWord("special_events_button", "Special Events");

        lobbyCountObject = new LobbyCountObject();

        foreach (SpecialEventsVO special_event in Singleton<SpecialEventService>.Instance.availableEvents)
        {
            // eventItem is declared inside the loop, so each click handler captures its own item.
            EventItem eventItem = EventItem.CreateObject(this.list.gameObject);
            eventItem.SetSpecialEvent(special_event);
            eventItem.eventButton.onClick.RemoveAllListeners();
            eventItem.eventButton.onClick.AddListener(delegate ()
            {
                StartEvent(eventItem);
            });
            
             //For Loading Custom Image
            string saveImageId = special_event.id;
            this.StartCoroutine(this.controller.UpdateImage(eventItem.eventBackground, saveImageId));

            foreach (SpecialDataVO specialData in special_event.LevelData)
            {
                // Adds one room id per level and difficulty pair, so an event with three levels
                // adds three ids to the count request.
                string roomId = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(specialData.level_id, specialData.difficulty);
                lobbyCountObject.r.Add(roomId);
            }
            this.controller.eventItemList.Add(eventItem);
        }

        foreach (SpecialEventsVO upcoming in Singleton<SpecialEventService>.Instance.upcomingEvents)
        {
            // Upcoming items have no play handler. Their toggle tells the controller to set or
            // clear a notification for that event.
            EventItemSchedule eventItem = EventItemSchedule.CreateObject(this.list.gameObject);
            eventItem.SetSpecialEvent(upcoming);
            eventItem.notifyButton.onValueChanged.AddListener(delegate (bool value)
            {
                this.controller.SetNotification(value, eventItem.specialEvent);
            });
            //For Loading Custom Image
            string saveImageId = upcoming.id;
            //For GrayScale Image
            eventItem.eventBackground.material = new Material(this.grayScaleShader);
            eventItem.eventBackground.material.SetFloat("_EffectAmount", 1);
            this.StartCoroutine(this.controller.UpdateImage(eventItem.eventBackground, saveImageId));
            this.controller.eventItemScheduleList.Add(eventItem);
        }

        // The badge is found by tag and refreshed once both lists are built.
        GameObject.FindGameObjectWithTag("SpecialEventsBadge").GetComponent<SpecialEventsNotification>().RefreshBadge();
        this.shouldUpdate = false;
        this.GetLobbyCount();
    }

    public void StartEvent(EventItem item)
    {
        // Clicks are ignored until the TimeManager reports it has updated.
        if (!Singleton<TimeManager>.Instance.IsUpdated())
            return;

        // The lobby count subscription is dropped because the dialog is leaving.
        this.UnSubscribeEvent();
        
        // Events with several levels go through the difficulty picker. Otherwise the first level's
        // id becomes the playing level, and the level mode dialog opens after the hide.
        if (item.specialEvent.LevelData.Count > 1)
        {
            LondonDifficultySelectDialog selectDifficultyDialog = LondonDifficultySelectDialog.Init(this.dialogSet);
            selectDifficultyDialog.SetSpecialEvent(item.specialEvent);
            this.Hide(delegate ()
            {
                selectDifficultyDialog.Show();
            });
        }
        else
        {
            ApiHandleService<LevelService>.Instance.playLevelId = item.specialEvent.LevelData[0].level_id;

            this.Hide(delegate ()
            {
                GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().ShowSelectLevelModeDialog();
            });
        }
    }


    /// <summary>
    /// Removes the controller listeners and the lobby count handler so neither keeps calling into a
    /// destroyed dialog.
    /// </summary>
    void OnDestroy()
    {
        this.controller.onRefreshDialog.RemoveAllListeners();
        this.UnSubscribeEvent();
    }

    void UnSubscribeEvent()
    {
        ApiHandleService<LobbyService>.Instance.OnLobbyCountChangedEvent -= GetLobbyCountCompleted;
    }
}
