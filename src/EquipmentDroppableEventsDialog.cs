/*
 * Scrollable dialog listing the special events in which a given equipment can drop. Init creates
 * the dialog and stores the equipment, whose name goes into the description text. On showing, it
 * registers RefreshDialog with the controller's refresh event and fills the list if
 * InitializeDialog asked for it. FillList clears old entries, then adds a clickable entry for each
 * matching level of the available events and a greyed entry with a notification toggle for each
 * matching level of upcoming and future events. Clicking an available entry sets the level to play
 * and closes all dialogs, then opens the level mode selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class EquipmentDroppableEventsDialog : InfinityVerticalList 
{
#region Fields

	[SerializeField]
	public Shader grayScaleShader;

	public LondonSpecialEventsDialogController controller;
	public Text descriptionText;
	
	/// <summary>
	/// Set by InitializeDialog and cleared at the end of FillList, so showing the dialog again
	/// keeps the existing list unless it was initialized again or refreshed.
	/// </summary>
	private bool shouldUpdate;
	private EquipmentInfoVO equipment;
	/// <summary>
	/// Each scheduled entry gets its own Material; they are kept here so FillList and OnDestroy can
	/// destroy them.
	/// </summary>
	private List<Material> grayMaterials = new List<Material>();

#endregion



#region Initializers
	
	public static EquipmentDroppableEventsDialog Init(EquipmentInfoVO equipment)
	{
		var dialog = Init<EquipmentDroppableEventsDialog>("LondonSubDialog", "EquipmentDroppableEventsDialog");
		dialog.SetEquipmentInfo(equipment);
		return dialog;
	}

	public void SetEquipmentInfo(EquipmentInfoVO equipment)
	{
		this.equipment = equipment;
		descriptionText.text = string.Format(Util.GetWord("droppable_events_description", @"""{0}"" can be obtain from
these following events:"), equipment.Name);
	}

	public override void InitializeDialog()
	{
		shouldUpdate = true;
		base.InitializeDialog();
	}

	protected override void Showing()
	{
		base.Showing();
		
		// Clearing the listeners first means repeated Showing calls leave a single RefreshDialog
		// listener.
		this.controller.onRefreshDialog.RemoveAllListeners();
		this.controller.onRefreshDialog.AddListener(RefreshDialog);
		
		if(shouldUpdate)
		{
			FillList();
		}
	}

	private void OnDestroy()
	{
		foreach (Material m in grayMaterials)
			Destroy(m);
	}
#endregion



#region Renderers
	
	private void RefreshDialog()
	{
		// Both controller entry lists are cleared, and the service's available events are sorted
		// in place by end date before the list is rebuilt.
		controller.eventItemList.Clear();
		controller.eventItemScheduleList.Clear();
		
		// sort available event by end date
		Singleton<SpecialEventService>.Instance.availableEvents.Sort((s1, s2) => {
			return s1.end_date.CompareTo(s2.end_date);
		});

		FillList();
	}
	
	private void FillList() 
	{
		// erase list (childs)
		EraseList(list.transform);
		// Materials from the previous fill are destroyed along with their entries before new ones
		// are made.
		foreach (Material m in grayMaterials)
			Destroy(m);
		grayMaterials.Clear();

		CreateAvailableEvents(Singleton<SpecialEventService>.Instance.availableEvents);
		CreateScheduleEvents(Singleton<SpecialEventService>.Instance.upcomingEvents);
		CreateScheduleEvents(Singleton<SpecialEventService>.Instance.futureEvents);
		
		GameObject.FindGameObjectWithTag("SpecialEventsBadge").GetComponent<SpecialEventsNotification>().RefreshBadge();
		
		shouldUpdate = false;
	}


	// show available special events
	private void CreateAvailableEvents(List<SpecialEventsVO> specialEvents)
	{
		// create available event list
		foreach (SpecialEventsVO s in specialEvents)
	    {
			foreach (SpecialDataVO level in s.LevelData)
			{
				// One event can add several entries, one for each of its levels whose id is in the
				// equipment's droppable_in_events.
				if (equipment.droppable_in_events.Contains(level.level_id))
				{
					EventItem item = EventItem.CreateObject(list.gameObject);
					item.SetSpecialEvent(s);
					item.eventButton.onClick.RemoveAllListeners();
					// Each foreach iteration captures its own level, so every button starts the
					// level it was built for.
					item.eventButton.onClick.AddListener(() => {
						StartEvent(level.level_id);
					});

					// show event background image
					string specialEventId = s.id;
					StartCoroutine(controller.UpdateImage(item.eventBackground, specialEventId));

					controller.eventItemList.Add(item);
				}
			}
	    }
	}

	// show up coming and future special events
	private void CreateScheduleEvents(List<SpecialEventsVO> specialEvents)
	{
		foreach (SpecialEventsVO s in specialEvents)
		{
			foreach (SpecialDataVO level in s.LevelData)
			{
				if (equipment.droppable_in_events.Contains(level.level_id))
				{
					EventItemSchedule item = EventItemSchedule.CreateObject(list.gameObject);
					item.SetSpecialEvent(s);

					item.notifyButton.onValueChanged.AddListener((value) => {
						controller.SetNotification(value, item.specialEvent);
					});

					// show event background image
					string specialEventId = s.id;
					// A separate material per entry lets each scheduled background be greyed on
					// its own.
					Material gray = new Material(grayScaleShader);
					grayMaterials.Add(gray);
					item.eventBackground.material = gray;
					item.eventBackground.material.SetFloat("_EffectAmount", 1.0f);
					StartCoroutine(controller.UpdateImage(item.eventBackground, specialEventId));

					controller.eventItemScheduleList.Add(item);
				}
			}
		}
	}

#endregion



#region Actions

	public void StartEvent(string playingLevelId)
	{	
		// Does nothing until TimeManager reports that it is updated.
		if (!Singleton<TimeManager>.Instance.IsUpdated())
			return;

		ApiHandleService<LevelService>.Instance.playLevelId = playingLevelId; 

		// show selected location
		SetOnDestroyAction(() => {
			var uiManager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>();
			uiManager.ShowSelectLevelModeDialog();
		});

		// The level mode dialog is opened by the on-destroy action queued above, once closing the
		// dialogs removes this one.
		CloseAllDialogs();
	}

#endregion
}
