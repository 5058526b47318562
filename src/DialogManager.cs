using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the canvases that dialogs open on and their drawing order: a canvas added later is drawn
/// above the ones before it, unless its dialog set keeps a static order.
/// </summary>
public class DialogManager : Singleton<DialogManager>
{
	private const string dialogCanvasName = "DialogCanvas";
	private const int baseSortingOrder = 10;

	private readonly List<Canvas> canvases = new List<Canvas>();

	/// <summary>
	/// A new canvas with an empty dialog set, drawn above every other canvas when onTop is set,
	/// else below them.
	/// </summary>
	public MainDialogsSet CreateCanvas(bool onTop)
	{
		GameObject canvasObject = new GameObject(dialogCanvasName, typeof(RectTransform));
		Canvas canvas = canvasObject.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		MainDialogsSet dialogsSet = canvasObject.AddComponent<MainDialogsSet>();

		if (onTop)
		{
			AddNewCanvas(canvas);
		}
		else
		{
			RemoveDestroyed();
			canvas.sortingOrder = baseSortingOrder;
			canvases.Insert(0, canvas);
		}
		return dialogsSet;
	}

	/// <summary>
	/// Instantiates the canvas view of that name above the others and returns its component T.
	/// </summary>
	public T CreateCanvasByName<T>(string canvasName) where T : Component
	{
		GameObject canvasObject = Singleton<PrefabManager>.Instance.GetPrefabInstanceByName(canvasName);
		if (canvasObject == null)
		{
			return null;
		}

		Canvas canvas = canvasObject.GetComponent<Canvas>();
		if (canvas != null)
		{
			AddNewCanvas(canvas);
		}
		return canvasObject.GetComponent<T>();
	}

	public void AddNewCanvas(Canvas canvas)
	{
		if (canvas == null)
		{
			return;
		}

		RemoveDestroyed();
		canvases.Remove(canvas);

		MainDialogsSet dialogsSet = canvas.GetComponent<MainDialogsSet>();
		if (dialogsSet == null || !dialogsSet.canvasOrderIsStatic)
		{
			canvas.sortingOrder = Mathf.Max(baseSortingOrder, TopSortingOrder() + 1);
		}
		canvases.Add(canvas);
	}

	/// <summary>
	/// Forgets the canvas and destroys its object at the end of the frame, unless its dialog set
	/// has opened a dialog again by then (a result dialog after the one that closed the set).
	/// </summary>
	public void RemoveCanvas(Canvas canvas)
	{
		if (canvas == null)
		{
			return;
		}

		StartCoroutine(RemoveCanvasIfEmpty(canvas));
	}

	private IEnumerator RemoveCanvasIfEmpty(Canvas canvas)
	{
		yield return new WaitForEndOfFrame();
		MainDialogsSet dialogsSet = canvas != null ? canvas.GetComponent<MainDialogsSet>() : null;
		if (canvas == null || (dialogsSet != null && dialogsSet.IsDialogOpened()))
		{
			yield break;
		}

		canvases.Remove(canvas);
		Destroy(canvas.gameObject);
	}

	public void CloseAllDialogs()
	{
		RemoveDestroyed();
		foreach (Canvas canvas in canvases.ToArray())
		{
			MainDialogsSet dialogsSet = canvas.GetComponent<MainDialogsSet>();
			if (dialogsSet != null)
			{
				dialogsSet.CloseAllDialogs();
			}
		}
	}

	/// <summary>
	/// The dialog set drawn on top, or a new one when no canvas holds a dialog set.
	/// </summary>
	public MainDialogsSet GetTopDialogsSet()
	{
		RemoveDestroyed();
		for (int i = canvases.Count - 1; i >= 0; i--)
		{
			MainDialogsSet dialogsSet = canvases[i].GetComponent<MainDialogsSet>();
			if (dialogsSet != null && !(dialogsSet is TutorialDialogSet))
			{
				return dialogsSet;
			}
		}
		return CreateCanvas(true);
	}

	public bool IsDialogOpened()
	{
		RemoveDestroyed();
		foreach (Canvas canvas in canvases)
		{
			MainDialogsSet dialogsSet = canvas.GetComponent<MainDialogsSet>();
			if (dialogsSet != null && !(dialogsSet is TutorialDialogSet) && dialogsSet.IsDialogOpened())
			{
				return true;
			}
		}
		return false;
	}

	private int TopSortingOrder()
	{
		int top = 0;
		foreach (Canvas canvas in canvases)
		{
			top = Mathf.Max(top, canvas.sortingOrder);
		}
		return top;
	}

	private void RemoveDestroyed()
	{
		canvases.RemoveAll(canvas => canvas == null);
	}
}
