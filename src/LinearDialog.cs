using UnityEngine.UI;

/// <summary>
/// A dialog of a linear series (BasicShowClass) with a title of its own.
/// </summary>
public abstract class LinearDialog : DialogClass
{
    public Text titleText;

    public void SetTitle(string title)
    {
        titleText.text = title;
    }
}
