/*
 * Pairs a string item id with an optional sprite name, which the getters read back.
 */
using UnityEngine.UI;
using UnityEngine;

public class DialogData
{

    private string itemId;
    private string spriteName;

    /// <summary>
    /// The sprite name stays null here.
    /// </summary>
    public DialogData(string itemId)
    {
        this.itemId = itemId;
    }
    public DialogData(string itemId, string name)
    {
        this.itemId = itemId;
        this.spriteName = name;
    }

    /// <summary>
    /// Int ids are stored as text, so 42 becomes "42".
    /// </summary>
    public DialogData(int itemId)
    {
        this.itemId = itemId + "";
    }

    public string GetId()
    {
        return this.itemId;
    }

    public string GetSpriteName()
    {
        return this.spriteName;
    }



}
