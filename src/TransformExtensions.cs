using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayer(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).SetLayer(layer);
		}
	}
}
