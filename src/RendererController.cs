using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the renderers that belong to a unit (its model plus bars, icons and effects added later)
/// so they can move to the focus camera layer during cast and special attack views and back.
/// </summary>
public class RendererController : MonoBehaviour
{
	public List<GameObject> renderers = new List<GameObject>();

	private Dictionary<GameObject, int> originalLayers = new Dictionary<GameObject, int>();
	private bool isFocused;

	public bool IsFocused
	{
		get { return isFocused; }
	}

	public void AddRenderer(GameObject rendererObject)
	{
		if (rendererObject != null && !renderers.Contains(rendererObject))
		{
			renderers.Add(rendererObject);

			if (isFocused)
			{
				SetLayer(rendererObject.transform, LayerMask.NameToLayer(AppConfig.focusCameraLayer));
			}
		}
	}

	public void EnableFocusCameraLayer()
	{
		isFocused = true;
		int focusLayer = LayerMask.NameToLayer(AppConfig.focusCameraLayer);

		SetLayer(transform, focusLayer);
		foreach (GameObject rendererObject in renderers)
		{
			if (rendererObject != null)
			{
				SetLayer(rendererObject.transform, focusLayer);
			}
		}
	}

	/// <summary>
	/// Puts back the layer each object had before the first switch to the focus layer.
	/// </summary>
	public void EnableOriginalLayer()
	{
		isFocused = false;

		foreach (KeyValuePair<GameObject, int> pair in originalLayers)
		{
			if (pair.Key != null)
			{
				pair.Key.layer = pair.Value;
			}
		}

		originalLayers.Clear();
	}

	void SetLayer(Transform root, int layer)
	{
		if (!originalLayers.ContainsKey(root.gameObject))
		{
			originalLayers.Add(root.gameObject, root.gameObject.layer);
		}

		root.gameObject.layer = layer;

		for (int i = 0; i < root.childCount; i++)
		{
			SetLayer(root.GetChild(i), layer);
		}
	}
}
