/*
 * The getters read the size from rect. The setters resize along one axis through
 * SetSizeWithCurrentAnchors, which keeps the current anchors.
 */
using UnityEngine;

public static class RectTransformExtensions
{
	public static float GetWidth(this RectTransform rectTransform)
	{
		return rectTransform.rect.width;
	}

	public static float GetHeight(this RectTransform rectTransform)
	{
		return rectTransform.rect.height;
	}

	public static Vector2 GetSize(this RectTransform rectTransform)
	{
		return rectTransform.rect.size;
	}

	public static void SetWidth(this RectTransform rectTransform, float width)
	{
		// Sets the actual rect width, even with stretched anchors.
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}

	public static void SetHeight(this RectTransform rectTransform, float height)
	{
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
	}

	public static void SetSize(this RectTransform rectTransform, Vector2 size)
	{
		// Width is set before height, and each call changes only its own axis.
		rectTransform.SetWidth(size.x);
		rectTransform.SetHeight(size.y);
	}
}
