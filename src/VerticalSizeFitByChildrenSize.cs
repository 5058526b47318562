/*
 * Keeps a panel's height matched to its children. Awake anchors the panel to its parent's top
 * edge, stretched horizontally. Update recomputes the height every updateDuration seconds of
 * unscaled time, using the deepest child bottom plus offsetBottom.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalSizeFitByChildrenSize : MonoBehaviour {
    public float offsetBottom = 10f;
    public float updateDuration = 0.5f;

    private RectTransform rectTransform = null;

    private float updateElaspe = 0f;

    void Awake() {
        rectTransform = transform as RectTransform;
        if (rectTransform == null) {
            ConsoleLog.LogError("GameObject does not attached RectTransform component");
            enabled = false;
            return;
        }

        // Top-stretch anchors with a top pivot make height changes move only the bottom edge.
        rectTransform.anchorMin = Vector2.up;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.pivot = new Vector2(0.5f, 1f);

        updateElaspe = 0f;
    }

    void Update() {
        if (rectTransform == null) {
            ConsoleLog.LogError("GameObject does not attached RectTransform component");
            enabled = false;
            return;
        }

        // A negative updateDuration turns off the periodic refresh, though UpdateHeight can still
        // be called directly. A value of zero refreshes every frame.
        if (updateDuration < 0) {
            return;
        }

        updateElaspe += Time.unscaledDeltaTime;
        if (updateElaspe >= updateDuration) {
            UpdateHeight();
            updateElaspe = 0f;
        }
    }

    public void UpdateHeight() {
        float bottom = offsetBottom;

        foreach(RectTransform child in rectTransform) {
            // Takes the magnitude of each direct child's bottom offset, e.g. offsetMin.y of -120
            // with offsetBottom 10 gives 130, and the largest wins.
            float b = Mathf.Abs(child.offsetMin.y) + offsetBottom;

            if(b > bottom) {
                bottom = b;
            }
        }

        // The height is written only when it differs from the current one.
        if(bottom != rectTransform.GetHeight()) {
            rectTransform.SetHeight(bottom);
        }
    }
}
