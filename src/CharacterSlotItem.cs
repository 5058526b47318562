/*
 * Creates a character slot tile from the "CharacterSlotItem" prefab under a parent, with its level
 * and slot labels hidden. Setters then fill the image, level and text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSlotItem : MonoBehaviour
{
    public Text textSlot;
    public Text lvl;
    public Button button;
    public Image image;

    public static CharacterSlotItem Init(Transform parent)
    {
        CharacterSlotItem prefab = Util.CreatePrefab<CharacterSlotItem>("CharacterSlotItem", parent);

        // Neither SetLevel nor SetText reactivates these labels, so text set later stays hidden
        // until a caller enables them.
        prefab.textSlot.gameObject.SetActive(false);
            prefab.lvl.gameObject.SetActive(false);      
        
        return prefab;
    }

    public void SetImage(string imageName)
    {
        image.sprite = SpriteManager.Instance.GetImage(imageName, true);
    }

    public void SetLevel(string level)
    {
        lvl.text = level;
    }

    public void SetText(string text)
    {
        textSlot.text = text;
    }
}
