using UnityEngine;

/// <summary>
/// Switches between the game's scenes.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
	/// <summary>
	/// With useTransition the transition canvas covers the screen before the load; callers that
	/// play their own transition pass false.
	/// </summary>
	public void SwitchScene(SceneNameData scene, bool useTransition = true)
	{
		ConsoleLog.LogFormat("SceneManager >> SwitchScene >> {0}", scene);

		if (useTransition)
		{
			Singleton<TransitionController>.Instance.FillScreen();
		}

		UnityEngine.SceneManagement.SceneManager.LoadScene(scene.ToString());
	}

	public bool IsSceneAvailable(SceneNameData scene)
	{
		return Application.CanStreamedLevelBeLoaded(scene.ToString());
	}
}
