/*
 * Loop scroll view exposing its current index and a scroll-to-cell call.
 */
using UnityEngine;

public interface ILoopScrollable
{
    int ScrollIndex {get;}
    void ScrollCellIndex(int idx);
}
