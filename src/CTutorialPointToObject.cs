using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A step that points an arrow at an object, loaded from the Tutorial/TutorialPointToObject prefab
/// and created hidden. The step finishes when the object is used: a click on its Button, or a touch
/// reported by its CTutorialTouchCallback.
/// </summary>
public class CTutorialPointToObject : TutorialClass
{
	public Transform arrow;

	private GameObject objectToPoint;
	private float arrowAngle;
	private bool finished;

	public static CTutorialPointToObject GetTutorialPointToObject()
	{
		CTutorialPointToObject res = (CTutorialPointToObject)Resources.Load("Tutorial/TutorialPointToObject", typeof(CTutorialPointToObject));
		CTutorialPointToObject info = (CTutorialPointToObject)Object.Instantiate(res, Vector3.zero, Quaternion.identity);
		info.gameObject.SetActive(false);
		return info;
	}

	public void SetObjectToPoint(GameObject objectToPoint)
	{
		this.objectToPoint = objectToPoint;
	}

	public void SetRotateArrow(float angle)
	{
		arrowAngle = angle;
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		finished = false;

		if (objectToPoint == null)
		{
			ConsoleLog.LogError("CTutorialPointToObject >> Show() >> no object to point at");
			Finish();
			return;
		}

		if (arrow != null)
		{
			arrow.position = objectToPoint.transform.position;
			arrow.localRotation = Quaternion.Euler(0f, 0f, arrowAngle);
		}

		Button button = objectToPoint.GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(OnButtonClicked);
		}

		CTutorialTouchCallback touchCallback = objectToPoint.GetComponent<CTutorialTouchCallback>();
		if (touchCallback != null)
		{
			touchCallback.SetTouchAction(Finish);
		}
	}

	void OnButtonClicked()
	{
		objectToPoint.GetComponent<Button>().onClick.RemoveListener(OnButtonClicked);
		Finish();
	}

	void Finish()
	{
		if (finished)
		{
			return;
		}

		finished = true;

		if (objectToPoint != null)
		{
			CTutorialTouchCallback touchCallback = objectToPoint.GetComponent<CTutorialTouchCallback>();
			if (touchCallback != null)
			{
				touchCallback.SetTouchAction(null);
			}
		}

		FinishShow();
	}
}
