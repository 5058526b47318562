using UnityEngine;

/// <summary>
/// One step of a scripted tutorial: shown on its turn, and it calls its finish action when the
/// player completes it, so the owner can show the next step.
/// </summary>
public abstract class TutorialClass : MonoBehaviour
{
	public delegate void FinishAction();

	protected FinishAction finishAction;

	public void SetFinishAction(FinishAction finishAction)
	{
		this.finishAction = finishAction;
	}

	public abstract void Show();

	/// <summary>
	/// Hides the step before calling the finish action, so only the next step is visible.
	/// </summary>
	protected void FinishShow()
	{
		gameObject.SetActive(false);

		if (finishAction != null)
		{
			finishAction();
		}
	}
}
