using UnityEngine;

/// <summary>
/// Dialog whose content is a grid; rows are created under list.
/// </summary>
public class InfinityGridList : InfinityBaseDialogClass
{
    [Tooltip("Parent of the grid's items")]
    public GameObject list;
}
