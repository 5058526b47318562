/*
 * Vertical layout for the loop scroll list, where the content's anchored y acts as the scroll
 * offset. Rows come from GridLayoutGroup cell height plus spacing, or else from the first child's
 * height, and columns come from how many cells fit in the content width. The base class asks for
 * GetFirstVisibleIndex on every LateUpdate and for UpdateContentSize when the rows change.
 * MoveToTop and MoveIntoView return coroutines that animate the offset and then rebind entries at
 * once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loop scroll list that scrolls vertically; its rows are the Grid's rows when content has a
/// GridLayoutGroup, else one entry a row.
/// </summary>
public class LoopVerticalScrollRect : LoopScrollRect
{
    GridLayoutGroup grid;
    /// <summary>
    /// Measured from the first child the first time it is needed, then kept; stays 0 while content
    /// has no children.
    /// </summary>
    float entryHeight;

    public GridLayoutGroup Grid
    {
        get
        {
            if (grid == null && content != null)
            {
                grid = content.GetComponent<GridLayoutGroup>();
            }
            return grid;
        }
    }

    /// <summary>
    /// Height of all rows with the spacing between them.
    /// </summary>
    public float GetTotalHeight()
    {
        int rows = RowCount();
        // The last row has no trailing spacing: 5 rows of cell 100 and spacing 10 give 5*110-10 =
        // 540. With 0 rows the formula would give -10, hence the check.
        float height = rows * RowHeight() - RowSpacing();
        return rows == 0 ? 0 : height;
    }

    public IEnumerator MoveToTop(float duration)
    {
        return ScrollTo(0, duration);
    }

    /// <summary>
    /// Scrolls the least that brings the entry's row fully into view.
    /// </summary>
    public IEnumerator MoveIntoView(GameObject entry, float duration)
    {
        int index = IndexOfEntry(entry);
        if (index < 0)
        {
            ILoopScrollable scrollable = entry.GetComponent<ILoopScrollable>();
            // An entry that is not live falls back to its own ScrollIndex, or to the first row if
            // it has no ILoopScrollable.
            index = scrollable != null ? scrollable.ScrollIndex : 0;
        }
        // Integer division picks the row: index 7 with 3 columns is row 2, whose top is 2*110 =
        // 220.
        float rowTop = index / Columns() * RowHeight();
        float rowBottom = rowTop + RowHeight() - RowSpacing();
        float offset = ScrollOffset();
        float viewHeight = ViewHeight();
        float target = offset;
        // Scrolls up to the row's top if it is above the view, or down until its bottom meets the
        // view's bottom: offset 0, view 300, rowBottom 330 gives 30; otherwise no move.
        if (rowTop < offset)
        {
            target = rowTop;
        }
        else if (rowBottom > offset + viewHeight)
        {
            target = rowBottom - viewHeight;
        }
        return ScrollTo(target, duration);
    }

    IEnumerator ScrollTo(float target, float duration)
    {
        // Kept between 0 and the most the content can scroll; 0 when everything fits.
        target = Mathf.Clamp(target, 0, Mathf.Max(0, GetTotalHeight() - ViewHeight()));
        float start = ScrollOffset();
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            // Mathf.Lerp clamps time/duration at 1, so the last frame cannot overshoot; a duration
            // of 0 skips the loop.
            SetScrollOffset(Mathf.Lerp(start, target, time / duration));
            yield return null;
        }
        SetScrollOffset(target);
        // Called directly so the entries for the new offset are bound without waiting a frame.
        LateUpdate();
    }

    protected override int GetFirstVisibleIndex()
    {
        float rowHeight = RowHeight();
        if (rowHeight <= 0)
        {
            return 0;
        }
        // Overscroll above the top counts as 0; the result is the first index of that row.
        int row = Mathf.FloorToInt(Mathf.Max(0, ScrollOffset()) / rowHeight);
        return row * Columns();
    }

    protected override void UpdateContentSize()
    {
        if (content != null)
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, GetTotalHeight());
        }
    }

    int Columns()
    {
        if (Grid == null)
        {
            return 1;
        }
        float width = content.rect.width;
        // Width 330, cell 100, spacing 15 gives floor(345/115) = 3 columns; never less than 1.
        return Mathf.Max(1, Mathf.FloorToInt((width + Grid.spacing.x) / (Grid.cellSize.x + Grid.spacing.x)));
    }

    int RowCount()
    {
        int columns = Columns();
        // Ceiling division: 7 entries in 3 columns need 3 rows.
        return (totalCount + columns - 1) / columns;
    }

    float RowHeight()
    {
        if (Grid != null)
        {
            return Grid.cellSize.y + Grid.spacing.y;
        }
        if (entryHeight <= 0 && content != null && content.childCount > 0)
        {
            entryHeight = ((RectTransform)content.GetChild(0)).rect.height;
        }
        return entryHeight;
    }

    float RowSpacing()
    {
        return Grid != null ? Grid.spacing.y : 0;
    }

    float ScrollOffset()
    {
        return content != null ? content.anchoredPosition.y : 0;
    }

    void SetScrollOffset(float offset)
    {
        if (content != null)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, offset);
        }
    }

    float ViewHeight()
    {
        return ((RectTransform)transform).rect.height;
    }
}
