using UnityEngine;

/// <summary>
/// Dialog whose content is a vertical list; rows are created under list.
/// </summary>
public class InfinityVerticalList : InfinityBaseDialogClass
{
    [Tooltip("Parent of the list's rows")]
    public GameObject list;
}
