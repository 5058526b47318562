/*
 * Keeps the world map tutorial controllers disabled until the UI controller reports that the UI is
 * ready, then enables them 0.1 seconds later. RunTutorials can also be called directly, for
 * example by EvolveEffectTutorial, to enable them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITutorialManager : MonoBehaviour {

	public WorldMapSelectLevelTutorial selectLevelTutorial;
	public WorldMapSelectCharacterTutorial selectCharacterTutorial;
	public SetTeammateWorldMapClickCharMenu setTeammateTutorial;
	public UpgradeCharacter0TutorialWorldMap upgradeCharacter;
	public SummonButtonTutorial gachaTutorial;
	public FinishTutorial finishTutorial;

	public UIController uiController;

	private BaseTutorialController[] tutorialControllers;

	private bool isInit = false;

	void Awake () {
		tutorialControllers = new BaseTutorialController[] {
			selectLevelTutorial,
			selectCharacterTutorial,
			setTeammateTutorial,
			upgradeCharacter,
			gachaTutorial
		};

		// Null entries are skipped, so empty inspector slots are allowed here and in RunTutorials.
		foreach (var tutorial in tutorialControllers) {
			if (tutorial != null) {
				tutorial.enabled = false;
			}
		}

		uiController.OnUIReadyEvent += StartTutorials;
	}

	void StartTutorials () {
		StartCoroutine (RenderControllers ());
	}

	public void RunTutorials () {
		foreach (var tutorial in tutorialControllers) {
			if (tutorial != null) {
				tutorial.enabled = true;
			}
		}
	}

	IEnumerator RenderControllers () {
		// WaitForSeconds uses scaled time, so a time scale of zero holds the tutorials back.
		yield return new WaitForSeconds (0.1f);

		RunTutorials ();
	}
}
