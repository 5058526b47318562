using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble step loaded from the Tutorial/TutorialSpeech prefab and created hidden; a touch
/// on it finishes the step.
/// </summary>
public class CTutorialSpeech : TutorialClass
{
	public Text textMessage;

	public static CTutorialSpeech GetTutorialSpeech()
	{
		CTutorialSpeech res = (CTutorialSpeech)Resources.Load("Tutorial/TutorialSpeech", typeof(CTutorialSpeech));
		CTutorialSpeech info = (CTutorialSpeech)Object.Instantiate(res, Vector3.zero, Quaternion.identity);
		info.gameObject.SetActive(false);
		return info;
	}

	public void SetTextMessage(string message)
	{
		textMessage.text = message;
	}

	public override void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnTouch()
	{
		FinishShow();
	}
}
