/*
 * On its first enable inside a Canvas, moves this object to the canvas position and sizes its rect
 * to 110% of the canvas width and height.
 */
using UnityEngine;

public class FillCanvas : MonoBehaviour
{
    bool updated;

    void OnEnable()
    {
        if (updated)
        {
            return;
        }

        var canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            return;
        }

        RectTransform rect = GetComponent<RectTransform>();
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        this.transform.position = canvas.transform.position;
        rect.SetWidth(canvasRect.GetWidth()*1.1f);
        rect.SetHeight(canvasRect.GetHeight()*1.1f);

		// Set only after sizing, so an enable with no parent Canvas tries again on the next
		// enable.
		updated = true;
    }
}
