/*
 * Base class for prefab-built dialog buttons that carry a DialogData and a title. CreateButton
 * instantiates whatever prefab name is currently in the static prefabName, which every subclass
 * shares. Subclasses set the name just before calling, and the field keeps the last value
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleDialogButton : MonoBehaviour
{
    protected DialogData data;
    protected static string prefabName = "SimpleButton";
    public Text title;

    public static T CreateButton<T>(GameObject parent)
    {
        T button = Util.CreatePrefab<T>(prefabName, parent.transform);
        return button;
    }

    public virtual void SetParams(DialogData data)
    {
        Data = data;
    }

    public virtual void SetParams(string title, DialogData data)
    {
        Data = data;
        this.title.text = title;
    }

    public DialogData Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }

    public virtual void SetTitle(string title)
    {
        this.title.text = title;
    }
}
