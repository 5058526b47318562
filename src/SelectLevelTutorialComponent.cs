/*
 * Supplies the lesson UI for the first-level tutorial. It scrolls the world map camera to a level,
 * reports readiness when the scroll stops, and builds a temporary level button over that level.
 * Handlers that the tutorial adds to OnReadyForTutorial land on CameraStopScrollingEvent.
 * ScrollToLevel must therefore run before readiness can be signalled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectLevelTutorialComponent : ITutorialUIComponent {

	public GameObject tutorialButton;
	public Button tempTutorialButton;

	private int level;
	private TouchCameraControl cameraControl;

	public EventHandler CameraStopScrollingEvent;

	public SelectLevelTutorialComponent(int level, TouchCameraControl cameraControl) {
		this.level = level;
		this.cameraControl = cameraControl;
	}

	/// <summary>
	/// This explicit interface event forwards add and remove to CameraStopScrollingEvent, so
	/// readiness means the camera has stopped scrolling.
	/// </summary>
	event EventHandler ITutorialUIComponent.OnReadyForTutorial {
		add {
			CameraStopScrollingEvent += value;
		}
		remove {
			CameraStopScrollingEvent -= value;
		}
	}

	public void ScrollToLevel() {
		MoveCamera();
	}

	private void MoveCamera() {
		Vector3 levelPosition = ApiHandleService<LevelService>.Instance.GetLevel(level).worldPosition;
		cameraControl.AutoScrollToPosition(levelPosition, true);
		// Subscribed after the scroll starts; any earlier handler is removed first, so the event is
		// raised once per scroll.
		cameraControl.CameraStopScrollingEvent -= RaiseCameraStopScrollingEvent;
		cameraControl.CameraStopScrollingEvent += RaiseCameraStopScrollingEvent;
	}

	/// <summary>
	/// Unsubscribes at once, so only the first stop after each scroll is forwarded; the event is
	/// raised with this component as sender and null args.
	/// </summary>
	private void RaiseCameraStopScrollingEvent(object sender, EventArgs e) {
		cameraControl.CameraStopScrollingEvent -= RaiseCameraStopScrollingEvent;
		if (CameraStopScrollingEvent != null) {
			CameraStopScrollingEvent(this, null);
		}
	}

	/// <summary>
	/// Both anchors are set to the level's viewport point, so the button sits over the level; for
	/// example, a level at the screen centre gives (0.5, 0.5). The Vector3 is narrowed to the
	/// anchors' Vector2, which drops depth.
	/// </summary>
	public GameObject GetTutorialButton(string tutorialKey = null) {
		int currentLevelIndex = level;
		Vector3 levelPosition = ApiHandleService<LevelService>.Instance.GetLevel(currentLevelIndex).worldPosition;
		TutorialDialogSet dialogSet = ApiHandleService<TutorialService>.Instance.GetDialogSet();
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(levelPosition);

		tempTutorialButton = Util.CreatePrefab<Button>("LevelButtonUI", dialogSet.transform);
		// The level index is copied into a local that the lambda captures. Clicking stores the
		// level's id as the level to play and opens the play dialog.
		tempTutorialButton.onClick.AddListener(() => {
			ApiHandleService<LevelService>.Instance.playLevelId = ApiHandleService<LevelService>.Instance.GetLevel(currentLevelIndex).id;
			GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().ShowPlayGameDialog();
		});

		RectTransform rectTransform = tempTutorialButton.GetComponent<RectTransform>();
		rectTransform.anchorMin = viewportPoint;
		rectTransform.anchorMax = viewportPoint;

		ApiHandleService<TutorialService>.Instance.GetLessonManager(PlayFirstLevelTutorial.TutorialKey, true);

		// A level index of 3 gives the label "3".
		tempTutorialButton.GetComponent<LevelNumber>().SetNumber(currentLevelIndex + "");
		return tempTutorialButton.gameObject;
	}
}
