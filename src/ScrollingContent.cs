/*
 * Scrolls a content rect across a viewport like a banner. After an initial delay it moves the
 * content each frame along scrollDirection at scrollSpeed while any content corner lies outside
 * the viewport. Once the padded content no longer overlaps the viewport, it snaps back to its
 * starting position and waits out the delay again. Setting isPause freezes both the movement and
 * the delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollingContent : MonoBehaviour {
    public RectTransform viewport;
    public RectTransform content;

    public float delayBeforeScroll;

    public Vector2 scrollDirection = Vector2.left;
    public float scrollSpeed;

    public float scrollPaddingLeft = -10f;
    public float scrollPaddingRight = -10f;
    public float scrollPaddingTop = -10f;
    public float scrollPaddingBottom = -10f;
    public bool isPause = false;

    private Vector3 defaultContentPosition;

    private float timeElapsed = 0f;

    private void Awake() {
        if (viewport == null) {
            viewport = GetComponent<RectTransform>();
        }

        // The start position is captured once here, and Reset always returns to it. content must
        // be assigned before Awake because it is read here without a check.
        defaultContentPosition = content.localPosition;
        timeElapsed = 0;
    }

    void Update() {
        if (viewport == null || content == null || isPause) {
            return;
        }

        // The delay counts up in scaled time, and scrolling starts on the frame after timeElapsed
        // reaches delayBeforeScroll.
        if (timeElapsed < delayBeforeScroll) {
            timeElapsed += Time.deltaTime;
            return;
        }

        Rect viewportRect = new Rect(viewport.anchoredPosition, viewport.rect.size);
        Rect contentRect = new Rect(viewport.anchoredPosition + content.anchoredPosition, content.rect.size);

        // Content that lies fully inside the viewport stays still. Each step is direction times
        // speed times frame time, e.g. (-1,0) * 50 * 0.02 gives 1 unit left.
        if (
            !viewportRect.Contains(new Vector2(contentRect.xMin, contentRect.yMin)) ||
            !viewportRect.Contains(new Vector2(contentRect.xMin, contentRect.yMax)) ||
            !viewportRect.Contains(new Vector2(contentRect.xMax, contentRect.yMin)) ||
            !viewportRect.Contains(new Vector2(contentRect.xMax, contentRect.yMax))
        ) {
            content.localPosition += new Vector3(scrollDirection.x, scrollDirection.y, 0f) * scrollSpeed * Time.deltaTime;
        }

        viewportRect = new Rect(viewport.anchoredPosition, viewport.rect.size);
        // With the default paddings of -10, this rect is offset 10 right and 10 down and grows by
        // 20 in width and height.
        contentRect = new Rect(
            viewport.anchoredPosition + content.anchoredPosition + Vector2.left * scrollPaddingLeft + Vector2.up * scrollPaddingTop,
            content.rect.size + new Vector2(-scrollPaddingLeft - scrollPaddingRight, -scrollPaddingTop - scrollPaddingBottom)
        );

        // When the padded content has entirely left the viewport, it wraps back to the start and
        // restarts the delay.
        if (!viewportRect.Overlaps(contentRect)) {
            Reset();
        }
    }

    public void Reset() {
        content.localPosition = defaultContentPosition;
        timeElapsed = 0;
    }

}
