/*
 * Shows or hides every object in deactiveObjects, depending on whether heightMeasureTransform's
 * height is at least minimumHeightToActive, and acts only when the height changes.
 */
using UnityEngine;

public class ActivateObjectsByHeight : MonoBehaviour {

	public RectTransform heightMeasureTransform;
	public float minimumHeightToActive;
	public GameObject[] deactiveObjects;

	/// <summary>
	/// NaN never equals a float, so the first check always counts as a change.
	/// </summary>
	float measuredHeight = float.NaN;

	void Awake()
	{
		this.Update();
	}
	
	void Update ()
	{
		float currentMeasureHeight = heightMeasureTransform.GetHeight();

		if (currentMeasureHeight != measuredHeight)
		{
			measuredHeight = currentMeasureHeight;

			if (measuredHeight < minimumHeightToActive)
			{
				foreach (var entry in deactiveObjects)
				{
					entry.SetActive(false);
				}
			}
			else
			{
				foreach (var entry in deactiveObjects)
				{
					entry.SetActive(true);
				}
			}
		}
	}
}
