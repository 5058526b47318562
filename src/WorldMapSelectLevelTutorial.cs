/*
 * Starts the play_game lesson on the world map by scrolling the camera to the level of the
 * assigned button.
 */
using UnityEngine;

public class WorldMapSelectLevelTutorial : SingleTutorialController {

	public GameObject selectLevelButton;
	public TouchCameraControl cameraControl;

	private SelectLevelTutorialComponent levelTutorialComponent;

	protected override void Init () {
		SetSingleLessonKey(PlayFirstLevelTutorial.TutorialKey);

		int levelIndex = selectLevelButton.GetComponent<LevelEvent>().levelIndex;

		levelTutorialComponent = new SelectLevelTutorialComponent(levelIndex, cameraControl);
		// Set before base initialization, so the base uses this component as the lesson object.
		lessonObject = levelTutorialComponent;

		base.Init();

		// Scrolls only if the base initialization left this controller enabled.
		if (this.enabled) {
			levelTutorialComponent.ScrollToLevel();
		}
	}

	/// <summary>
	/// Destroys the temporary level button and tutorialButton before running the base finish.
	/// </summary>
	protected override void OnFinishLesson () {
		Destroy (levelTutorialComponent.tempTutorialButton.gameObject);
		Destroy (levelTutorialComponent.tutorialButton);
		base.OnFinishLesson ();
	}
}
