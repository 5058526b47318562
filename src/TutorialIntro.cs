/*
 * A modal that runs a fixed five-step tutorial: two speech steps, two steps that point an arrow at
 * scene objects, and a closing speech. StartShow builds the steps, Show displays the current one,
 * and each step's finish action calls FinishCallback to advance. After the last step the component
 * destroys itself, and OnDestroy removes the touch callback it added to the cube.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialIntro : ModalShowClass {
	List<TutorialClass> tutorialClassLists = new List<TutorialClass>();
	/// <summary>
	/// Index of the step being shown, from 0 up to the last index of tutorialClassLists.
	/// </summary>
	int currentTutorial = 0;

	/// <summary>
	/// Kept so that ClearTutorial can remove the touch component added to this object.
	/// </summary>
	GameObject tempGameObject;

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {

	}

	/// <summary>
	/// Steps are appended in display order, and the list is not cleared here.
	/// </summary>
	public override void StartShow() {
		{
			CTutorialSpeech task = CTutorialSpeech.GetTutorialSpeech();
			task.SetTextMessage("Hi..... man");
			task.SetFinishAction(FinishCallback);
			tutorialClassLists.Add(task);
		}
		{
			CTutorialSpeech task = CTutorialSpeech.GetTutorialSpeech();
			task.SetTextMessage("Please touch at button");
			task.SetFinishAction(FinishCallback);
			tutorialClassLists.Add(task);
		}
		{
			CTutorialPointToObject task = CTutorialPointToObject.GetTutorialPointToObject();
			GameObject obj = GameObject.Find("btnTestDialogImmediate");
			task.SetObjectToPoint(obj);
			task.SetRotateArrow(-39);
			task.SetFinishAction(FinishCallback);
			tutorialClassLists.Add(task);
		}
		{
			CTutorialPointToObject task = CTutorialPointToObject.GetTutorialPointToObject();
			GameObject obj = GameObject.Find("Cube");
			tempGameObject = obj;
			obj.AddComponent<CTutorialTouchCallback>();
			task.SetObjectToPoint(obj);
			task.SetRotateArrow(90);
			task.SetFinishAction(FinishCallback);
			tutorialClassLists.Add(task);
		}
		{
			CTutorialSpeech task = CTutorialSpeech.GetTutorialSpeech();
			task.SetTextMessage("Finish point");
			task.SetFinishAction(FinishCallback);
			tutorialClassLists.Add(task);
		}
	}

	public override void Show() {
		// An index past the end shows nothing, but the index is still logged.
		if (currentTutorial < tutorialClassLists.Count) {
			if (tutorialClassLists[currentTutorial] != null) {
				tutorialClassLists[currentTutorial].Show();
			}
			else {
				ConsoleLog.LogError("TutorialIntro >> Show() >> tutorialClassLists[currentTutorial] is null");
			}
		}
		ConsoleLog.LogFormat("currentTutorial = {0}", currentTutorial);
	}

	void FinishTutorial() {
		// Destroys this component, which makes Unity call OnDestroy and clear the steps.
		DestroyObject(this);
	}

	public void FinishCallback() {
		// With five steps, finishing steps 0 to 3 advances to steps 1 to 4. Finishing step 4 fails
		// the test (4 < 4) and ends the tutorial.
		if (currentTutorial < tutorialClassLists.Count - 1) {
			currentTutorial++;
			Show();
		}
		else {
			FinishTutorial();
		}
	}

	void ClearTutorial() {
		if (tempGameObject != null) {
			// Removes only the touch component added in StartShow; the cube itself stays in the
			// scene.
			Destroy(tempGameObject.GetComponent<CTutorialTouchCallback>());
		}
		
		tutorialClassLists.Clear();
	}

	void OnDestroy() {
		ClearTutorial();
	}
}
