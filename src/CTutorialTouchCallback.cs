using UnityEngine;

/// <summary>
/// Put on a scene object that a tutorial step points at; a touch on the object calls the step's
/// touch action.
/// </summary>
public class CTutorialTouchCallback : MonoBehaviour
{
	public delegate void TouchAction();

	private TouchAction touchAction;

	public void SetTouchAction(TouchAction touchAction)
	{
		this.touchAction = touchAction;
	}

	void OnMouseDown()
	{
		Touch();
	}

	public void Touch()
	{
		if (touchAction != null)
		{
			touchAction();
		}
	}
}
