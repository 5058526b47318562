/*
 * Dialog button that shows an image beside its title. It is built from a prefab whose name is set
 * in the static field it shares with SimpleDialogButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageDialogButton : SimpleDialogButton
{
    public Image image;
    public Button button;

    public static new ImageDialogButton CreateObject(GameObject parent)
    {
        prefabName = "ImageButton";
        return CreateButton<ImageDialogButton>(parent);
    }

    public static new ImageDialogButton CreateObject(string prefabName, GameObject parent)
    {
        // The parameter hides the static field, so the field is reached through the base class
        // name; the value stays set for later CreateButton calls.
        SimpleDialogButton.prefabName = prefabName;
        return CreateButton<ImageDialogButton>(parent);
    }

    public override void SetParams(DialogData data)
    {
        base.SetParams(data);
        SetImage(data.GetSpriteName());
    }

    public void SetImage(string imageName)
    {
        // A null or empty name hides the image component instead of loading a sprite.
        if(string.IsNullOrEmpty(imageName))
            image.enabled = false;
        else
        {
            image.sprite = SpriteManager.Instance.GetImage(imageName);
            image.enabled = true;
        }
    }

    public void SetEmptyImage()
    {
        image.sprite = SpriteManager.Instance.EmptySprite;
    }
}
