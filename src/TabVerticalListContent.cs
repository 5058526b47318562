using UnityEngine;

/// <summary>
/// Tab content that exposes one list object for layout.
/// </summary>
public class TabVerticalListContent : TabContent
{
    public GameObject list;
}
