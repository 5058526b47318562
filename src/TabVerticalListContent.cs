using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab content that exposes one list object for layout.
/// </summary>
public class TabVerticalListContent : TabContent
{
    public GameObject list;
    public float itemHeight = 100f;

    /// <summary>
    /// Gives a row of the list the list's row height.
    /// </summary>
    protected void SetItemHeight(GameObject item)
    {
        item.transform.GetOrAddComponent<LayoutElement>().preferredHeight = itemHeight;
    }
}
