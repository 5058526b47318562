/*
 * Drives the world map intro. After the fade-out into the world map, or at once when the intro
 * animation is off, it plays the next unfinished tutorial conversation and then plays or skips the
 * move-out animations of the bars and menus. The top bars and the bottom menu each report when
 * their animation ends. Once both flags are set, OnUIReadyEvent fires, and UITutorialManager uses
 * it to enable its controllers. Start must run before ShowUI, because Start builds the element
 * list and wires the animation handlers.
 */
using UnityEngine;

public class UIController : Singleton<UIController> {

	public GameObject topBars;
	public GameObject topMenu;
	public GameObject bottomMenu;
	public GameObject bodyBlock;
	public UIAnimationEventHandler topBarsEventHandler;
	public UIAnimationEventHandler bottomMenuEventHandler;

	private GameObject[] uiElements;

	/// <summary>
	/// These flags are set by the animation-finished callbacks and cleared in Start and ForceStart;
	/// the ready event needs both of them.
	/// </summary>
	private bool topBarsReady;
	private bool bottomMenuReady;

	public event OnUIReadyHandler OnUIReadyEvent;
	public delegate void OnUIReadyHandler ();

	/// <summary>
	/// Nothing fires unless both parts have finished and at least one handler is subscribed.
	/// </summary>
	public void RaiseOnUIReadyEvent () {
		if (OnUIReadyEvent != null) {
			if (topBarsReady && bottomMenuReady) {
				OnUIReadyEvent();
			}
		}
	}

	void Awake () {
		TransitionController.Instance.OnFadeOutCompletedEvent += WorldMapReady;
	}

	/// <summary>
	/// Context menu entry in the inspector: it clears both flags so that ShowUI replays the
	/// animations.
	/// </summary>
	[ContextMenu("StartUIAnimation")]
	public void ForceStart () {
		topBarsReady = false;
		bottomMenuReady = false;
		ShowUI ();
	}

	void Start () {
		topBarsReady = false;
		bottomMenuReady = false;
		uiElements = new GameObject [] { topBars, topMenu, bottomMenu, bodyBlock };
		topBarsEventHandler = topBars.GetComponent<UIAnimationEventHandler> ();
		bottomMenuEventHandler = bottomMenu.GetComponent<UIAnimationEventHandler> ();
		topBarsEventHandler.OnAnimationFinishedEvent += TopBarsReady;
		bottomMenuEventHandler.OnAnimationFinishedEvent += BottomMenuReady;

		// The check does not depend on element, so with the intro turned off WorldMapReady runs
		// only once.
		foreach (var element in uiElements) {
			if (!UISettingsManager.Instance.worldmapUI.CanShowInitialAnimation ()) {
				WorldMapReady(null);
				break;
			}
		}
	}

	/// <summary>
	/// Unhooks from the transition singleton only if that singleton still exists.
	/// </summary>
	void OnDestroy () {
		topBarsEventHandler.OnAnimationFinishedEvent -= TopBarsReady;
		bottomMenuEventHandler.OnAnimationFinishedEvent -= BottomMenuReady;
		if (TransitionController.Instance != null) {
			TransitionController.Instance.OnFadeOutCompletedEvent -= WorldMapReady;
		}
	}

	/// <summary>
	/// Fade-outs into any scene other than the world map are ignored.
	/// </summary>
	void WorldMapReady (TransitionController transition) {
		if (Application.loadedLevelName == AppConfig.Scenes.SceneWorldMap.ToString()) {
			StartShowUI ();
		}
	}

	/// <summary>
	/// Picks the first unfinished step in a fixed order (equipment, play game, upgrade, gacha,
	/// teammate) and plays its conversation with ShowUI as the callback. For example, if equipment
	/// is done and play_game is not, it plays "tutorial_play_game". Once the last tutorial is
	/// finished, the UI is shown directly.
	/// </summary>
	public void StartShowUI() {
		if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId)) {
			if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(SelectEquipmentTutorial.TutorialKey)) {
				CSharpSingleton<ConversationService>.Instance.StartConversation("tutorial_equip", ShowUI);
			} else if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(PlayFirstLevelTutorial.TutorialKey)) {
				CSharpSingleton<ConversationService>.Instance.StartConversation("tutorial_play_game", ShowUI);
			} else if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(UpgradeCharacterMainTutorial.TutorialKey)) {
				CSharpSingleton<ConversationService>.Instance.StartConversation("tutorial_upgrade", ShowUI);
			} else if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(PlayGachaTutorial.TutorialKey)) {
				CSharpSingleton<ConversationService>.Instance.StartConversation(PlayGachaTutorial.TutorialKey, ShowUI);
			} else if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(SetTeammateWorldMapClickCharMenu.TutorialKey)) {
				CSharpSingleton<ConversationService>.Instance.StartConversation(SetTeammateWorldMapClickCharMenu.TutorialKey, ShowUI);
			} else {
				ShowUI();
			}
		} else {
			ShowUI();
		}
	}

	public void TopBarsReady () {
		topBarsReady = true;
		RaiseOnUIReadyEvent ();
	}

	public void BottomMenuReady () {
		bottomMenuReady = true;
		RaiseOnUIReadyEvent ();
	}

	public void ShowUI () {
		// This branch is taken only when both the top bars and the bottom menu have finished.
		if (topBarsReady && bottomMenuReady) {
			// Calling both ready handlers re-raises OnUIReadyEvent without replaying any
			// animation.
			TopBarsReady ();
			BottomMenuReady ();
		} else
			foreach (var element in uiElements) {
				AnimationMoveOutController animationMoveOutController = element.GetComponent<AnimationMoveOutController> ();
				if (animationMoveOutController != null) {
					if (UISettingsManager.Instance.worldmapUI.CanShowInitialAnimation ()) {
						animationMoveOutController.MoveOutAnimation ();
					} else {
						animationMoveOutController.EndAnimation ();
					}
				}
			}

		UISettingsManager.Instance.worldmapUI.InitialAnimationShowed (true);
	}

	/// <summary>
	/// Turning each element off and on again runs its disable and enable callbacks; afterwards the
	/// intro is flagged as not shown.
	/// </summary>
	public void HideUI() {
		foreach (var element in uiElements) {
			element.SetActive(false);
			element.SetActive(true);
		}

		UISettingsManager.Instance.worldmapUI.InitialAnimationShowed(false);
	}
}
